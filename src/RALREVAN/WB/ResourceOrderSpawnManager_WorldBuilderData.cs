/*
 * Builds the protobuf file descriptor for one message class, whose two properties are named
 * KeyOrderBoardContexts and ValueNumTimesSpawned, and exposes that class's shared parser and
 * descriptor. The reflection class decodes an embedded Base64 descriptor once and registers the
 * message class against it. The message's Descriptor then reads entry 0 of that file descriptor,
 * so reading it first runs the reflection class's static constructor. If decoding or registration
 * fails, the first use throws TypeInitializationException.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class ResourceOrderSpawnManagerReflection {

    /// <summary>
    /// Only the static constructor writes this field. The runtime runs that constructor before any
    /// static member is read, so Descriptor sees it set unless initialization threw.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    static ResourceOrderSpawnManagerReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiJXQi9SZXNvdXJjZU9yZGVyU3Bhd25NYW5hZ2VyLnByb3RvEgZNVEwuV0Ii",
            "awoqUmVzb3VyY2VPcmRlclNwYXduTWFuYWdlcl9Xb3JsZEJ1aWxkZXJEYXRh",
            "Eh4KFmtleV9PcmRlckJvYXJkQ29udGV4dHMYASADKAkSHQoVdmFsdWVfbnVt",
            "VGltZXNTcGF3bmVkGAIgAygFYgZwcm90bzM="));
      // The empty array means this layout depends on no other layout files. The single
      // GeneratedClrTypeInfo entry ties the message class, its parser and its property names to the
      // descriptor. The name list must match the descriptor's field order, or reflection maps
      // values to the wrong properties.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(ResourceOrderSpawnManager_WorldBuilderData), ResourceOrderSpawnManager_WorldBuilderData.Parser, new[]{ "KeyOrderBoardContexts", "ValueNumTimesSpawned" }, null, null, null)
          }));
    }

  }

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed partial class ResourceOrderSpawnManager_WorldBuilderData : pb::IMessage<ResourceOrderSpawnManager_WorldBuilderData> {
  /// <summary>
  /// One parser is shared by all callers. Its factory lambda returns a new empty message on every
  /// call, so each parse fills its own instance.
  /// </summary>
  private static readonly pb::MessageParser<ResourceOrderSpawnManager_WorldBuilderData> _parser = new pb::MessageParser<ResourceOrderSpawnManager_WorldBuilderData>(() => new ResourceOrderSpawnManager_WorldBuilderData());
  public static pb::MessageParser<ResourceOrderSpawnManager_WorldBuilderData> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 0 is valid because exactly one message class is registered. A message added ahead of
    // it would shift this index.
    get { return global::RALREVAN.WB.ResourceOrderSpawnManagerReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor DescriptorForType {
    get { return Descriptor; }
  }

}
#endregion

}

#endregion Designer generated code
