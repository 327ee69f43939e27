/*
 * Declares internal NullableContextAttribute, NullableAttribute and EmbeddedAttribute in the
 * namespaces where the C# compiler looks up nullable-annotation attributes, so nullable reference
 * types can be recorded in this assembly.
 */
#pragma warning disable CA1050

namespace System.Runtime.CompilerServices
{
  [System.AttributeUsage(System.AttributeTargets.Class |
      System.AttributeTargets.Struct |
      System.AttributeTargets.Method |
      System.AttributeTargets.Interface |
      System.AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
  internal sealed class NullableContextAttribute : System.Attribute
  {
    /// <summary>
    /// Follows the standard encoding: 0 means oblivious, 1 not null and 2 nullable.
    /// </summary>
    public readonly byte Flag;

    public NullableContextAttribute(byte b)
    {
      Flag = b;
    }
  }

  [AttributeUsage(
   AttributeTargets.Class |
   AttributeTargets.Property |
   AttributeTargets.Field |
   AttributeTargets.Event |
   AttributeTargets.Parameter |
   AttributeTargets.ReturnValue |
   AttributeTargets.GenericParameter,
   AllowMultiple = false, Inherited = false)]
  internal sealed class NullableAttribute : Attribute
  {
    public readonly byte[] NullableFlags;

    public NullableAttribute(byte flag)
    {
      // A single flag applies to the whole type, while an array holds one flag for each part of a
      // constructed type.
      NullableFlags = new[] { flag };
    }

    public NullableAttribute(byte[] array)
    {
      NullableFlags = array;
    }
  }
}

namespace Microsoft.CodeAnalysis
{
  internal sealed class EmbeddedAttribute : System.Attribute
  {
  }
}
