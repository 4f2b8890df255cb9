/*
 * Builds the protobuf file descriptor for Game/WorldObject.proto once, from embedded serialized
 * descriptor bytes, and exposes it through a read-only property. The descriptor is linked to the
 * well-known wrappers descriptor it depends on. It also maps the BuildingObject_GameData message
 * to its CLR type, parser and the BaseData and GuestOccupancy properties.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

  /// <summary>Holder for reflection information generated from Game/WorldObject.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class WorldObjectReflection {

    #region Descriptor
    /// <summary>File descriptor for Game/WorldObject.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor, which the runtime runs before Descriptor is first
    /// read, so the getter never returns it unset.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static WorldObjectReflection() {
      // The base64 pieces are joined and then decoded into the serialized descriptor bytes.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChZHYW1lL1dvcmxkT2JqZWN0LnByb3RvEgRHYW1lGh5nb29nbGUvcHJvdG9i",
            "dWYvd3JhcHBlcnMucHJvdG8iYAoXQnVpbGRpbmdPYmplY3RfR2FtZURhdGES",
            "EAoIYmFzZURhdGEYASABKAwSMwoOZ3Vlc3RPY2N1cGFuY3kYAiABKAsyGy5n",
            "b29nbGUucHJvdG9idWYuSW50MzJWYWx1ZWIGcHJvdG8z"));
      // The wrappers descriptor must be built before this file's descriptor, since the embedded
      // bytes reference it as a dependency. The property names are matched to the message's fields
      // in declaration order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.BuildingObject_GameData), global::Game.BuildingObject_GameData.Parser, new[]{ "BaseData", "GuestOccupancy" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
