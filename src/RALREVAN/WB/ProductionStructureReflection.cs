/*
 * Builds the protobuf file descriptor for three message types the first time the class is used,
 * and exposes it through a read-only property. The static constructor decodes an embedded Base64
 * descriptor and links it to the ActionQueueReflection descriptor it depends on. It then registers
 * each CLR message class with its parser and property names, so protobuf reflection can map fields
 * to properties.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB {

  /// <summary>Holder for reflection information generated from WB/ProductionStructure.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class ProductionStructureReflection {
    #region Descriptor
    /// <summary>File descriptor for WB/ProductionStructure.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime finishes the static constructor before this getter runs, so callers see the
      // built descriptor rather than null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only once, by the static constructor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static ProductionStructureReflection() {
      // FromBase64String throws FormatException on malformed text, and inside a static constructor
      // that surfaces as a TypeInitializationException on first use of the class.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChxXQi9Qcm9kdWN0aW9uU3RydWN0dXJlLnByb3RvEgZNVEwuV0IaFFdCL0Fj",
            "dGlvblF1ZXVlLnByb3RvIlEKFFByb2R1Y3Rpb25BY3Rpb25EYXRhEhsKE3F1",
            "ZXVlYWJsZUFjdGlvbkluZm8YASABKAwSHAoUcHJvZHVjdGlvbkdvb2RTcGVj",
            "SUQYAiABKAkijAIKF1Byb2R1Y3Rpb25TdHJ1Y3R1cmVEYXRhEhgKEHVuaXF1",
            "ZUluc3RhbmNlSUQYASABKAUSGwoTc3RydWN0dXJlSW5zdGFuY2VJRBgCIAEo",
            "BRIdChVwcm9kdWN0aW9uU3RydWN0dXJlSUQYAyABKAkSFQoNbnVtUXVldWVT",
            "bG90cxgEIAEoBRIsCgthY3Rpb25RdWV1ZRgFIAEoCzIXLk1UTC5XQi5BY3Rp",
            "b25RdWV1ZURhdGESKQohUmVzb3VyY2VDb2RlX3RvX051bUNvbXBsZXRlZF9L",
            "ZXlzGAYgAygJEisKI1Jlc291cmNlQ29kZV90b19OdW1Db21wbGV0ZWRfVmFs",
            "dWVzGAcgAygFIn8KHlByb2R1Y3Rpb25TdHJ1Y3R1cmVNYW5hZ2VyRGF0YRIU",
            "CgxuZXh0VW5pcXVlSUQYASABKAUSFAoMc3RydWN0dXJlSURzGAIgAygJEhwK",
            "FHByb2R1Y3Rpb25TdHJ1Y3R1cmVzGAMgAygMEhMKC2Rlcml2ZWREYXRhGAQg",
            "ASgMYgZwcm90bzM="));
      // The order of the GeneratedClrTypeInfo entries must match the order of the messages in the
      // decoded descriptor. Each name array lists the C# property for each field in field order,
      // and the null arguments mean no file-level enums, oneofs or nested types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::RALREVAN.WB.ActionQueueReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.ProductionActionData), global::RALREVAN.WB.ProductionActionData.Parser, new[]{ "QueueableActionInfo", "ProductionGoodSpecID" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.ProductionStructureData), global::RALREVAN.WB.ProductionStructureData.Parser, new[]{ "UniqueInstanceID", "StructureInstanceID", "ProductionStructureID", "NumQueueSlots", "ActionQueue", "ResourceCodeToNumCompletedKeys", "ResourceCodeToNumCompletedValues" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.ProductionStructureManagerData), global::RALREVAN.WB.ProductionStructureManagerData.Parser, new[]{ "NextUniqueID", "StructureIDs", "ProductionStructures", "DerivedData" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
