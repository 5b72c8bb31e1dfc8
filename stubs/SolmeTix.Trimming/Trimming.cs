// Stands in for the SolmeTix framework's trimming helpers. Written from the calls in src/.
using System.Diagnostics.CodeAnalysis;

namespace SolmeTix.Trimming;

/// <summary>Marks the types that are created by reflection and must survive trimming.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class KeepForReflectionAttribute : Attribute
{
}

public static class ReflectionTypes
{
    /// <summary>Hands the type on with the trimming annotation that keeps its public constructor.</summary>
    [return: DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)]
    public static Type Get([DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] this Type type) => type;
}
