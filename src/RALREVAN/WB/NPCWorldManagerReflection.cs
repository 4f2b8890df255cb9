/*
 * Builds the protobuf reflection descriptor for NPCWorldManager_WorldBuilderData and
 * PersistentData_WorldBuilderData from an embedded serialized descriptor and exposes it through
 * Descriptor. Each message class then finds its own MessageDescriptor by index in MessageTypes.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Designer generated code

namespace RALREVAN.WB {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class NPCWorldManagerReflection {
    /// <summary>
    /// Assigned only by the static constructor, which the runtime runs before Descriptor is first
    /// read.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static NPCWorldManagerReflection() {
      // The Base64 pieces are joined before decoding, so their order is part of the data.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChhXQi9OUENXb3JsZE1hbmFnZXIucHJvdG8SBk1UTC5XQhodV0IvUGxheWVy",
            "TWFya2V0U2FsZUluZm8ucHJvdG8iYgogTlBDV29ybGRNYW5hZ2VyX1dvcmxk",
            "QnVpbGRlckRhdGESPgoNaG9tZXdvcmxkRGF0YRgBIAEoCzInLk1UTC5XQi5Q",
            "ZXJzaXN0ZW50RGF0YV9Xb3JsZEJ1aWxkZXJEYXRhIskBCh9QZXJzaXN0ZW50",
            "RGF0YV9Xb3JsZEJ1aWxkZXJEYXRhEj8KCHNhbGVJbmZvGAEgAygLMi0uTVRM",
            "LldCLlBsYXllck1hcmtldFNhbGVJbmZvX1dvcmxkQnVpbGRlckRhdGESGQoR",
            "bnVtQXZhaWxhYmxlU2FsZXMYAiABKAUSHgoWZGF5SW5kZXhUb1JlZnJlc2hT",
            "YWxlcxgDIAEoBRIRCglsaWtlZFRvd24YBCABKAgSFwoPbnVtVGltZXNWaXNp",
            "dGVkGAUgASgFYgZwcm90bzM="));
      // Reading PlayerMarketSaleInfoReflection.Descriptor runs that class's initializer first, so
      // the referenced sale-info message resolves. Each entry pairs a CLR type and parser with
      // property names in field order, and the nulls mean no oneofs, nested enums or nested types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::RALREVAN.WB.PlayerMarketSaleInfoReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.NPCWorldManager_WorldBuilderData), global::RALREVAN.WB.NPCWorldManager_WorldBuilderData.Parser, new[]{ "HomeworldData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersistentData_WorldBuilderData), global::RALREVAN.WB.PersistentData_WorldBuilderData.Parser, new[]{ "SaleInfo", "NumAvailableSales", "DayIndexToRefreshSales", "LikedTown", "NumTimesVisited" }, null, null, null)
          }));
    }

    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
  }

}

#endregion Designer generated code
