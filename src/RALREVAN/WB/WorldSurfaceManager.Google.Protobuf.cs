/*
 * Builds the protobuf file descriptor once, when the class is first used, and exposes it through
 * Descriptor. The static constructor decodes the embedded base64 text and passes the bytes to
 * FileDescriptor.FromGeneratedCode, which links the WorldSurfaceManagerData type and its parser to
 * the descriptor.
 */
#pragma warning disable 1591
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB {

  /// <summary>Holder for reflection information generated from WB/WorldSurfaceManager.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class WorldSurfaceManagerReflection {
    #region Descriptor
    /// <summary>File descriptor for WB/WorldSurfaceManager.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The static constructor has already run by the time this getter executes, so the field is
      // set.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once, before any static member is first used; if it throws, every
    /// later access fails with TypeInitializationException.
    /// </summary>
    static WorldSurfaceManagerReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChxXQi9Xb3JsZFN1cmZhY2VNYW5hZ2VyLnByb3RvEgZNVEwuV0IipAEKF1dv",
            "cmxkU3VyZmFjZU1hbmFnZXJEYXRhEjAKKFNpbmdsZURpbWVuc2lvbkluZGV4",
            "X3RvX1N1cmZhY2VUeXBlX0tleXMYASADKAUSMgoqU2luZ2xlRGltZW5zaW9u",
            "SW5kZXhfdG9fU3VyZmFjZVR5cGVfVmFsdWVzGAIgAygFEiMKG0VtcHR5U2lu",
            "Z2xlRGltZW5zaW9uSW5kaWNlcxgDIAMoBWIGcHJvdG8z"));
      // The empty array means no imported proto files. The three names map, in order, to the
      // message's properties, and the three nulls mean no oneofs, nested enums or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.WorldSurfaceManagerData), global::RALREVAN.WB.WorldSurfaceManagerData.Parser, new[]{ "SingleDimensionIndexToSurfaceTypeKeys", "SingleDimensionIndexToSurfaceTypeValues", "EmptySingleDimensionIndices" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
