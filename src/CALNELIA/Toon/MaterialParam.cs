/*
 * Enumerations for toon material settings: workflow, surface, blending, lighting, outline and
 * effect modes. Several members carry explicit integers, so any stored or cast value depends on
 * those numbers, not on declaration order. The internal enums list a subset of a public enum's
 * choices and give each member the integer of its public counterpart, so a value converts between
 * them by a plain cast.
 */
namespace CALNELIA.Toon
{
    public enum Workflow
    {
        Metallic,
        Specular,
        Roughness
    }

    public enum RenderFace
    {
        DoubleSided = 0,
        Back = 1,
        Front = 2
    }

    /// <summary>
    /// Values are explicit and ascending in listed order, e.g. AlphaTest 2450 sits between Geometry
    /// 2000 and GeometryLast 2500.
    /// </summary>
    public enum RenderQueue
    {
        Background = 1000,
        Geometry = 2000,
        AlphaTest = 2450,
        GeometryLast = 2500,
        Transparent = 3000,
        Overlay = 4000
    }

    public enum ZWrite
    {
        Off,
        On
    }

    /// <summary>
    /// Members are listed out of numeric order; each integer is set explicitly, so reordering lines
    /// changes nothing but renumbering does.
    /// </summary>
    public enum ZTest
    {
        Always = 8,
        Equal = 3,
        GreaterEqual = 7,
        Greater = 5,
        LessEqual = 4,
        Less = 2,
        NotEqual = 6
    }

    public enum ColorBlend
    {
        Multiply,
        Additive,
        Subtractive,
        Overlay,
        Color,
        Difference
    }

    public enum Surface
    {
        Opaque,
        Transparent
    }

    internal enum SurfaceOutline
    {
        Opaque
    }

    internal enum SurfaceRefraction
    {
        Transparent = 1
    }

    public enum Blend
    {
        Alpha,
        Premultiply,
        Additive,
        Multiply,
        Custom
    }

    /// <summary>
    /// Custom is pinned to 4 to match Blend.Custom, and Default takes 0, the integer of
    /// Blend.Alpha.
    /// </summary>
    internal enum BlendOpaque
    {
        Default,
        Custom = 4
    }

    public enum DetailBlend
    {
        Mix,
        Add,
        Multiply
    }

    public enum Diffuse
    {
        Lambert,
        OrenNayar,
        Minnaert
    }

    public enum Specular
    {
        Off,
        Isotropic,
        Anisotropic
    }

    internal enum SpecularSimple
    {
        Off,
        Isotropic
    }

    public enum Iridescence
    {
        Off,
        On
    }

    public enum Artistic
    {
        Off,
        Drawn,
        Hatching,
        Sketch
    }

    public enum ArtisticProjection
    {
        TangentSpace,
        ScreenSpace
    }

    public enum ColorGrading
    {
        Off,
        Albedo,
        FinalOutput
    }

    public enum Dissolve
    {
        Off,
        Default,
        BorderColor,
        BorderRamp
    }

    /// <summary>
    /// Numbering starts at 1, so a field left at its default of 0 matches no member.
    /// </summary>
    public enum Stencil
    {
        Builtin = 1,
        Custom = 2
    }

    public enum Rim
    {
        Off,
        Default,
        Split
    }

    public enum VertexAnimation
    {
        Off,
        Sine,
        Pulse,
        Noise
    }

    public enum EnvironmentReflection
    {
        Off,
        Ambient,
        Advanced
    }

    internal enum EnvironmentReflectionSimple
    {
        Off,
        Ambient
    }

    public enum Light
    {
        Builtin,
        Cel,
        Banded,
        Ramp
    }

    public enum LightTransmission
    {
        Off,
        Translucent,
        SubSurfaceScattering
    }

    /// <summary>
    /// Like Stencil, values start at 1, so the default 0 has no name here.
    /// </summary>
    public enum Outline
    {
        HullObject = 1,
        HullOrigin = 2,
        HullClip = 3
    }

    public enum OutlineData
    {
        Normal,
        Baked
    }
}
