/*
 * Builds and exposes the protobuf file descriptor for the Game namespace's PersonIdentity_GameData
 * message, whose generated properties are PersonType and UniqueID. A static constructor decodes
 * the embedded descriptor bytes once and registers the message type with its parser, and the
 * Descriptor property returns the result.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

  /// <summary>Summary description Person.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class PersonReflection {

    #region Descriptor
    private static pbr::FileDescriptor descriptor;

    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    static PersonReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFHYW1lL1BlcnNvbi5wcm90bxIER2FtZSI/ChdQZXJzb25JZGVudGl0eV9H",
            "YW1lRGF0YRISCgpwZXJzb25UeXBlGAEgASgFEhAKCHVuaXF1ZUlEGAIgASgJ",
            "YgZwcm90bzM="));
      // No dependency descriptors are passed, and the property-name array lists the message's
      // fields in declaration order so reflection can pair each field with its accessor.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.PersonIdentity_GameData), global::Game.PersonIdentity_GameData.Parser, new[]{ "PersonType", "UniqueID" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
