/*
 * Shifts a camera's perspective frustum sideways or vertically while keeping its size, by
 * rebuilding the projection matrix off-centre.
 */
using UnityEngine;

public class SE9CameraHelper
{
    public static void SetPerspectiveOffset(
        Camera cam, Vector2 perspectiveOffset) {
        var p = cam.projectionMatrix;

        // m00 is 2·near/width, so this recovers the near-plane width: with near 1 and m00 1, w is
        // 2.
        float w = 2.0f * cam.nearClipPlane / p.m00;
        float h = 2.0f * cam.nearClipPlane / p.m11;

        // The offset moves the window opposite to its sign: w 2 and offset.x 0.5 give left -1.5
        // and right 0.5.
        float left = -w / 2 - perspectiveOffset.x;
        float right = left + w;
        float bottom = -h / 2 - perspectiveOffset.y;
        float top = bottom + h;

        cam.projectionMatrix = PerspectiveOffCenter(
            left, right, bottom, top, cam.nearClipPlane, cam.farClipPlane);
    }

    public static Matrix4x4 PerspectiveOffCenter(
        float left, float right, float bottom, float top, float near, float far) {
        // This is the standard off-centre perspective matrix; a and b skew the frustum by the
        // offset of its centre.
        float x = 2.0F * near / (right - left);
        float y = 2.0F * near / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2.0F * far * near) / (far - near);
        float e = -1.0F;

        Matrix4x4 m = new Matrix4x4();
        m[0, 0] = x; m[0, 1] = 0; m[0, 2] = a; m[0, 3] = 0;
        m[1, 0] = 0; m[1, 1] = y; m[1, 2] = b; m[1, 3] = 0;
        m[2, 0] = 0; m[2, 1] = 0; m[2, 2] = c; m[2, 3] = d;
        m[3, 0] = 0; m[3, 1] = 0; m[3, 2] = e; m[3, 3] = 0;

        return m;
    }
            
}
