/*
 * Declares six sealed attributes with no data or behavior, each usable only as a marker that
 * reflection or tooling can detect; AttributeUsage fixes where each may appear, so the compiler
 * rejects any other placement.
 */
namespace Zenmevel.Views.Annotations;


[System.AttributeUsageAttribute(System.AttributeTargets.Method)]
public sealed class RazorHelperCommonAttribute : System.Attribute {
    public RazorHelperCommonAttribute() { }
}

[System.AttributeUsageAttribute(System.AttributeTargets.Property)]
public sealed class RazorLayoutAttribute : System.Attribute {
    public RazorLayoutAttribute() { }
}

[System.AttributeUsageAttribute(System.AttributeTargets.Method)]
public sealed class RazorWriteLiteralMethodAttribute : System.Attribute {
    public RazorWriteLiteralMethodAttribute() { }
}

[System.AttributeUsageAttribute(System.AttributeTargets.Method)]
public sealed class RazorWriteMethodAttribute : System.Attribute {
    public RazorWriteMethodAttribute() { }
}

[System.AttributeUsageAttribute(System.AttributeTargets.Parameter)]
public sealed class RazorWriteMethodParameterAttribute : System.Attribute {
    public RazorWriteMethodParameterAttribute() { }
}

/// <summary>
/// This is the only one of these attributes allowed on several kinds of target; AllowMultiple
/// defaults to false, so each member may carry it once.
/// </summary>
[System.AttributeUsageAttribute(System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Parameter)]
public sealed class RouteTemplateAttribute : System.Attribute {
    public RouteTemplateAttribute() { }
}
