// Stand-in for SpriteStudio's SsCurveParams: the curve of an interpolated key, named by the
// SsInterpolatable interface in Events.cs. The game reads none of it.
public class SsCurveParams
{
}
