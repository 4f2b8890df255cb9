/*
 * Builds the protobuf descriptor for six person save messages from an embedded serialized
 * descriptor that depends on the protobuf wrapper types. Each message class receives its parser
 * and property names, so reflection can map descriptor fields onto its properties.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Designer generated code

namespace RALREVAN.WB {
  /// <summary>
  /// With Just My Code enabled, debuggers step over this class.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class PersonReflection {
    /// <summary>
    /// Written only in the static constructor and read only through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once, before Descriptor or any other static member is first used, and
    /// makes other threads wait for it. If FromGeneratedCode throws, the class stays unusable and
    /// later accesses raise TypeInitializationException.
    /// </summary>
    static PersonReflection() {
      // The Base64 pieces are concatenated before decoding, so their order is part of the data. In
      // the call below, the leading null means no top-level enums, and each entry's trailing nulls
      // mean no oneofs, nested enums or nested types.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg9XQi9QZXJzb24ucHJvdG8SBk1UTC5XQhoeZ29vZ2xlL3Byb3RvYnVmL3dy",
            "YXBwZXJzLnByb3RvIoEBChJBSVN0YXRlTWFuYWdlckRhdGESGwoTTmFtZV90",
            "b19TdGF0ZXNfS2V5cxgBIAMoCRIXCg9oYXNDdXJyZW50U3RhdGUYAyABKAgS",
            "GAoQY3VycmVudFN0YXRlTmFtZRgEIAEoCRIbChNjdXJyZW50U3RhdGVFbmRU",
            "aW1lGAUgASgDIpoCCgxQZXJzb25BSURhdGESDgoGdHlwZUlEGAEgASgFEhUK",
            "DWFjdGlvblR5cGVJRHMYAiADKAUSFQoNcXVldWVkQWN0aW9ucxgDIAMoDBIg",
            "ChhoYXNDdXJyZW50V2Fsa2FibGVPYmplY3QYBCABKAgSFgoOY3VycmVudE9i",
            "amVjdFgYBSABKAISFgoOY3VycmVudE9iamVjdFkYBiABKAISFQoNY3VycmVu",
            "dE5vZGVJRBgHIAEoCRITCgtkZXJpdmVkRGF0YRgIIAEoDBI1ChBjdXJyZW50",
            "Tm9kZUlESW50GAkgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkludDMyVmFsdWUS",
            "FwoPY3VycmVudE5vZGVUeXBlGAogASgFIlsKFFBlcnNvbkFJUmVzaWRlbnRE",
            "YXRhEhQKDHN0YXRlTWFuYWdlchgBIAEoDBIPCgdoYXNIb21lGAIgASgIEhwK",
            "FGhvbWVVbmlxdWVJbnN0YW5jZUlEGAMgASgFIpMCCgpQZXJzb25EYXRhEhYK",
            "DnVuaXF1ZVBlcnNvbklEGAEgASgJEhYKDnBlcnNvbklkZW50aXR5GAIgASgM",
            "EhUKDWJhc2VXYWxrU3BlZWQYAyABKAISFQoNZ3JpZExvY2F0aW9uWBgEIAEo",
            "AhIVCg1ncmlkTG9jYXRpb25ZGAUgASgCEhgKEGZhY2luZ0RpcmVjdGlvblgY",
            "BiABKAISGAoQZmFjaW5nRGlyZWN0aW9uWRgHIAEoAhInCh9pbnRlcmFjdGl2",
            "ZURlY29yYXRpb25JbnN0YW5jZUlEGAggASgFEiEKGWludGVyYWN0aXZlRGVj",
            "b3JhdGlvblNsb3QYCSABKAUSEAoIcGVyc29uQUkYCiABKAwiTQoRUGVyc29u",
            "TWFuYWdlckRhdGESEwoLcGVyc29uVHlwZXMYASADKAUSIwoHcGVyc29ucxgC",
            "IAMoCzISLk1UTC5XQi5QZXJzb25EYXRhIkAKFUludGVyYWN0aXZlQWN0aW9u",
            "RGF0YRIQCghhY3Rpb25JZBgBIAEoBRIVCg1hY3Rpb25FbmRUaW1lGAIgASgF",
            "YgZwcm90bzM="));
      // The wrappers descriptor is listed as a dependency because CurrentNodeIDInt uses a
      // well-known wrapper type; each GeneratedClrTypeInfo's property names must follow the field
      // order of its message, and the entry order sets the MessageTypes indexes used above.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.AIStateManagerData), global::RALREVAN.WB.AIStateManagerData.Parser, new[]{ "NameToStatesKeys", "HasCurrentState", "CurrentStateName", "CurrentStateEndTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersonAIData), global::RALREVAN.WB.PersonAIData.Parser, new[]{ "TypeID", "ActionTypeIDs", "QueuedActions", "HasCurrentWalkableObject", "CurrentObjectX", "CurrentObjectY", "CurrentNodeID", "DerivedData", "CurrentNodeIDInt", "CurrentNodeType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersonAIResidentData), global::RALREVAN.WB.PersonAIResidentData.Parser, new[]{ "StateManager", "HasHome", "HomeUniqueInstanceID" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersonData), global::RALREVAN.WB.PersonData.Parser, new[]{ "UniquePersonID", "PersonIdentity", "BaseWalkSpeed", "GridLocationX", "GridLocationY", "FacingDirectionX", "FacingDirectionY", "InteractiveDecorationInstanceID", "InteractiveDecorationSlot", "PersonAI" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersonManagerData), global::RALREVAN.WB.PersonManagerData.Parser, new[]{ "PersonTypes", "Persons" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.InteractiveActionData), global::RALREVAN.WB.InteractiveActionData.Parser, new[]{ "ActionId", "ActionEndTime" }, null, null, null)
          }));
    }

    /// <summary>
    /// A message class reading this from its IMessage.Descriptor is what triggers the static
    /// constructor the first time.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
  }

}

#endregion Designer generated code
