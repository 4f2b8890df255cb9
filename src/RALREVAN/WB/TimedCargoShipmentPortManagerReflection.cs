#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB {

  /// <summary>Holder for reflection information generated from WB/TimedCargoShipmentPortManager.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class TimedCargoShipmentPortManagerReflection {

    #region Descriptor
    /// <summary>File descriptor for WB/TimedCargoShipmentPortManager.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // C# runs the static constructor before the first static member access, so this getter
      // returns the descriptor already built rather than null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor and never reassigned afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Reading ResourceCollectionReflection.Descriptor inside this constructor starts that class's
    /// own initialization first, so the dependency exists before this descriptor is linked to it.
    /// </summary>
    static TimedCargoShipmentPortManagerReflection() {
      // The chunks are joined and then base64-decoded into the descriptor bytes. A malformed
      // string throws here, and the caller would see it as a TypeInitializationException on first
      // use of this class.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiZXQi9UaW1lZENhcmdvU2hpcG1lbnRQb3J0TWFuYWdlci5wcm90bxIGTVRM",
            "LldCGh1CYXNlL1Jlc291cmNlQ29sbGVjdGlvbi5wcm90byKeAQouVGltZWRD",
            "YXJnb1NoaXBtZW50UG9ydE1hbmFnZXJfV29ybGRCdWlsZGVyRGF0YRIYChBr",
            "ZXlfUG9ydENvbnRleHRzGAEgAygJElIKGXZhbHVlX1RpbWVkQ2FyZ29TaGlw",
            "bWVudHMYAiADKAsyLy5NVEwuV0IuVGltZWRDYXJnb1NoaXBtZW50UG9ydF9X",
            "b3JsZEJ1aWxkZXJEYXRhIpQBCidUaW1lZENhcmdvU2hpcG1lbnRQb3J0X1dv",
            "cmxkQnVpbGRlckRhdGESEwoLcG9ydENvbnRleHQYASABKAkSDgoGcG9ydElE",
            "GAIgASgFEkQKD2N1cnJlbnRTaGlwbWVudBgDIAEoCzIrLk1UTC5XQi5UaW1l",
            "ZENhcmdvU2hpcG1lbnRfV29ybGRCdWlsZGVyRGF0YSLCAgojVGltZWRDYXJn",
            "b1NoaXBtZW50X1dvcmxkQnVpbGRlckRhdGESEAoIdW5pcXVlSUQYASABKAUS",
            "FwoPbW9tZW50QXZhaWxhYmxlGAIgASgFEhkKEWR1cmF0aW9uQXZhaWxhYmxl",
            "GAMgASgFEhUKDW1vbWVudEV4cGlyZXMYBCABKAUSFQoNbW9tZW50U2hpcHBl",
            "ZBgFIAEoBRIZChFudW1IZWxwc1JlbWFpbmluZxgGIAEoBRIPCgdzaGlwcGVk",
            "GAcgASgIEisKBnJld2FyZBgIIAEoCzIbLk1UTC5SZXNvdXJjZUNvbGxlY3Rp",
            "b25EYXRhEjoKB3BhcmNlbHMYCSADKAsyKS5NVEwuV0IuVGltZWRDYXJnb1Bh",
            "cmNlbF9Xb3JsZEJ1aWxkZXJEYXRhEhIKCmhhc0Fycml2ZWQYCiABKAgi1QEK",
            "IVRpbWVkQ2FyZ29QYXJjZWxfV29ybGRCdWlsZGVyRGF0YRIUCgxyZXNvdXJj",
            "ZUNvZGUYASABKAkSEAoIcXVhbnRpdHkYAiABKAUSKwoGcmV3YXJkGAMgASgL",
            "MhsuTVRMLlJlc291cmNlQ29sbGVjdGlvbkRhdGESDgoGZmlsbGVkGAQgASgI",
            "EhsKE09CU09MRVRFX2hlbHBUYXNrSUQYBSABKAUSGgoSYWx0ZXJuYXRlQ29z",
            "dFNwZW50GAYgASgDEhIKCmhlbHBUYXNrSUQYByABKAliBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and pairs each GeneratedClrTypeInfo with a message by
      // position. Each property-name array lines up with that message's fields in order. The
      // trailing nulls declare no oneofs, nested enums or nested types, and the outer null
      // declares no file-level enums.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { ResourceCollectionReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.TimedCargoShipmentPortManager_WorldBuilderData), global::RALREVAN.WB.TimedCargoShipmentPortManager_WorldBuilderData.Parser, new[]{ "KeyPortContexts", "ValueTimedCargoShipments" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.TimedCargoShipmentPort_WorldBuilderData), global::RALREVAN.WB.TimedCargoShipmentPort_WorldBuilderData.Parser, new[]{ "PortContext", "PortID", "CurrentShipment" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.TimedCargoShipment_WorldBuilderData), global::RALREVAN.WB.TimedCargoShipment_WorldBuilderData.Parser, new[]{ "UniqueID", "MomentAvailable", "DurationAvailable", "MomentExpires", "MomentShipped", "NumHelpsRemaining", "Shipped", "Reward", "Parcels", "HasArrived" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.TimedCargoParcel_WorldBuilderData), global::RALREVAN.WB.TimedCargoParcel_WorldBuilderData.Parser, new[]{ "ResourceCode", "Quantity", "Reward", "Filled", "OBSOLETEHelpTaskID", "AlternateCostSpent", "HelpTaskID" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
