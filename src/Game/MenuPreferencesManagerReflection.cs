/*
 * Builds the protobuf file descriptor that lets Google.Protobuf reflection describe
 * MenuPreferencesManagerData. A static constructor decodes an embedded Base64 descriptor and binds
 * it to that message type, its parser and three property names. Descriptor just returns the cached
 * result.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

  /// <summary>Holder for reflection information generated from Game/MenuPreferencesManager.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class MenuPreferencesManagerReflection {
    #region Descriptor
    private static pbr::FileDescriptor descriptor;

    /// <summary>File descriptor for Game/MenuPreferencesManager.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    /// <summary>
    /// The runtime runs this once, before Descriptor is first read, so the getter never returns an
    /// unset field.
    /// </summary>
    static MenuPreferencesManagerReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiFHYW1lL01lbnVQcmVmZXJlbmNlc01hbmFnZXIucHJvdG8SBEdhbWUieQoa",
            "TWVudVByZWZlcmVuY2VzTWFuYWdlckRhdGESFwoPd29ybGRFZGl0b3JNb2Rl",
            "GAEgASgFEiAKGHdvcmxkRWRpdG9yX01vZGVNZW51T3BlbhgCIAEoCBIgChh3",
            "b3JsZEVkaXRvcl9Nb3ZlTWVudU9wZW4YAyABKAhiBnByb3RvMw=="));
      // No imported files are passed, and the property names pair with the descriptor's fields by
      // position.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.MenuPreferencesManagerData), global::Game.MenuPreferencesManagerData.Parser, new[]{ "WorldEditorMode", "WorldEditorModeMenuOpen", "WorldEditorMoveMenuOpen" }, null, null, null)
          }));
    }
    #endregion

  }
}
#endregion Designer generated code
