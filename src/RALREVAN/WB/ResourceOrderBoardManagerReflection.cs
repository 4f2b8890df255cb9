/*
 * Builds and exposes the protobuf file descriptor for the resource order board schema. A static
 * constructor decodes the embedded serialized descriptor and links it to the resource collection
 * schema descriptor it depends on. It also registers three generated message types, each with its
 * parser and property names, so protobuf reflection can map their fields. The descriptor is built
 * once, on first use of the class, and then served through a read-only property.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB {

  /// <summary>Holder for reflection information generated from WB/ResourceOrderBoardManager.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class ResourceOrderBoardManagerReflection {

    #region Descriptor
    /// <summary>File descriptor for WB/ResourceOrderBoardManager.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field filled by the static constructor, which the runtime runs before any
      // static member is reached, so callers never see it unset.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once in the static constructor and not reassigned anywhere in the shown code.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once per application domain; if decoding or building the descriptor throws here, the
    /// type fails to initialize and every later access throws TypeInitializationException.
    /// </summary>
    static ResourceOrderBoardManagerReflection() {
      // The concatenated chunks form one base64 text holding the serialized schema descriptor;
      // altering any chunk breaks the bytes, so decoding or descriptor parsing fails.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiJXQi9SZXNvdXJjZU9yZGVyQm9hcmRNYW5hZ2VyLnByb3RvEgZNVEwuV0Ia",
            "HUJhc2UvUmVzb3VyY2VDb2xsZWN0aW9uLnByb3RvIpQBCipSZXNvdXJjZU9y",
            "ZGVyQm9hcmRNYW5hZ2VyX1dvcmxkQnVpbGRlckRhdGESHgoWa2V5X09yZGVy",
            "Qm9hcmRDb250ZXh0cxgBIAMoCRJGChF2YWx1ZV9PcmRlckJvYXJkcxgCIAMo",
            "CzIrLk1UTC5XQi5SZXNvdXJjZU9yZGVyQm9hcmRfV29ybGRCdWlsZGVyRGF0",
            "YSKzAQojUmVzb3VyY2VPcmRlckJvYXJkX1dvcmxkQnVpbGRlckRhdGESGQoR",
            "b3JkZXJCb2FyZENvbnRleHQYASABKAkSNgoGb3JkZXJzGAIgAygLMiYuTVRM",
            "LldCLlJlc291cmNlT3JkZXJfV29ybGRCdWlsZGVyRGF0YRI5CglvbGRPcmRl",
            "cnMYAyADKAsyJi5NVEwuV0IuUmVzb3VyY2VPcmRlcl9Xb3JsZEJ1aWxkZXJE",
            "YXRhIqMCCh5SZXNvdXJjZU9yZGVyX1dvcmxkQnVpbGRlckRhdGESMQoMcmVz",
            "b3VyY2VDb3N0GAEgASgLMhsuTVRMLlJlc291cmNlQ29sbGVjdGlvbkRhdGES",
            "MwoOcmVzb3VyY2VSZXdhcmQYAiABKAsyGy5NVEwuUmVzb3VyY2VDb2xsZWN0",
            "aW9uRGF0YRIbChNvcmRlclJlcXVlc3RlckluZGV4GAMgASgFEhcKD21vbWVu",
            "dEF2YWlsYWJsZRgEIAEoBRIWCg5tb21lbnRGaWxsYWJsZRgFIAEoBRIRCglk",
            "ZXBhcnRpbmcYBiABKAgSEAoIYXJyaXZpbmcYByABKAgSEwoLcmVhZHlUb0Zp",
            "bGwYCCABKAgSEQoJY29sbGVjdGVkGAkgASgIYgZwcm90bzM="));
      // The dependency array must list every file this schema imports, in import order, or
      // building the descriptor fails. Each GeneratedClrTypeInfo entry must match the message order
      // in the schema, and each name list must match field order, because reflection binds
      // properties by position.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::RALREVAN.ResourceCollectionReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.ResourceOrderBoardManager_WorldBuilderData), global::RALREVAN.WB.ResourceOrderBoardManager_WorldBuilderData.Parser, new[]{ "KeyOrderBoardContexts", "ValueOrderBoards" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.ResourceOrderBoard_WorldBuilderData), global::RALREVAN.WB.ResourceOrderBoard_WorldBuilderData.Parser, new[]{ "OrderBoardContext", "Orders", "OldOrders" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.ResourceOrder_WorldBuilderData), global::RALREVAN.WB.ResourceOrder_WorldBuilderData.Parser, new[]{ "ResourceCost", "ResourceReward", "OrderRequesterIndex", "MomentAvailable", "MomentFillable", "Departing", "Arriving", "ReadyToFill", "Collected" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
