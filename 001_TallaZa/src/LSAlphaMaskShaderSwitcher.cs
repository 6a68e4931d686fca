/*
 * Turns the ALPHAMASK_ON global shader keyword on and ALPHAMASK_OFF off when the component wakes.
 */
using UnityEngine;

public class LSAlphaMaskShaderSwitcher : MonoBehaviour {

    void Awake()
    {
        SwitchShader();
    }

    public static void SwitchShader()
    {
        Debug.Log("Switch Shader");
        Shader.EnableKeyword("ALPHAMASK_ON");
        Shader.DisableKeyword("ALPHAMASK_OFF");
    }
    
}
