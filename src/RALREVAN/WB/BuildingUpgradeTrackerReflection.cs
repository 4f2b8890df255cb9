/*
 * Builds the protobuf file descriptor for a schema with one message type,
 * BuildingUpgradeTracker_WorldBuilderData, once on first access. The static constructor decodes
 * the embedded descriptor bytes and registers that type with its parser and property names, and
 * Descriptor returns the stored result.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB {

  /// <summary>Holder for reflection information generated from BuildingUpgradeTracker.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class BuildingUpgradeTrackerReflection {
    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The descriptor is built with no dependencies. The property names must follow the schema's
    /// field order, because reflection pairs each name with the field at the same position.
    /// </summary>
    static BuildingUpgradeTrackerReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch9XQi9CdWlsZGluZ1VwZ3JhZGVUcmFja2VyLnByb3RvEgZNVEwuV0IiVQon",
            "QnVpbGRpbmdVcGdyYWRlVHJhY2tlcl9Xb3JsZEJ1aWxkZXJEYXRhEhgKEG51",
            "bWJlck9mVXBncmFkZXMYASABKA0SEAoIbGFzdFRpbWUYAiABKAViBnByb3Rv",
            "Mw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.BuildingUpgradeTracker_WorldBuilderData), global::RALREVAN.WB.BuildingUpgradeTracker_WorldBuilderData.Parser, new[]{ "NumberOfUpgrades", "LastTime" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
