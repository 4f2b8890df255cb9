/*
 * Builds the protobuf file descriptor that lets Google.Protobuf reflection describe
 * RALREVANAppNotificationManagerData, a message with one property, NotificationsEnabled. The
 * static constructor decodes the embedded Base64 bytes and binds them to that type and its parser,
 * and Descriptor returns the cached instance.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

  /// <summary>Holder for reflection information generated from Game/RALREVANAppNotificationManager.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class RALREVANAppNotificationManagerReflection {
    #region Descriptor
    private static pbr::FileDescriptor descriptor;

    /// <summary>File descriptor for Game/RALREVANAppNotificationManager.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    /// <summary>
    /// Runs once per process before the class's statics are first used; if the descriptor fails to
    /// parse, the error surfaces as a TypeInitializationException.
    /// </summary>
    static RALREVANAppNotificationManagerReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiRHYW1lL01UTEFwcE5vdGlmaWNhdGlvbk1hbmFnZXIucHJvdG8SBEdhbWUi",
            "PQodTVRMQXBwTm90aWZpY2F0aW9uTWFuYWdlckRhdGESHAoUbm90aWZpY2F0",
            "aW9uc0VuYWJsZWQYASABKAhiBnByb3RvMw=="));
      // The empty dependency array means the descriptor imports no other proto files.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.RALREVANAppNotificationManagerData), global::Game.RALREVANAppNotificationManagerData.Parser, new[]{ "NotificationsEnabled" }, null, null, null)
          }));
    }
    #endregion

  }
}
#endregion Designer generated code
