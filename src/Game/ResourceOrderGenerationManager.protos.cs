/*
 * Builds the protobuf descriptor for ResourceOrderGenerationManager_GameData when the holder class
 * is first used. It decodes an embedded serialized schema, pairs it with the CLR type, its parser
 * and four property names, and exposes the result through Descriptor.
 */
using pbr = global::Google.Protobuf.Reflection;

namespace Game {

  /// <summary>Holder for reflection information generated from Game/ResourceOrderGenerationManager.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class ResourceOrderGenerationManagerReflection {
    #region Descriptor
    /// <summary>File descriptor for Game/ResourceOrderGenerationManager.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Set by the static constructor, which the runtime runs before Descriptor is first read.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    static ResourceOrderGenerationManagerReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CilHYW1lL1Jlc291cmNlT3JkZXJHZW5lcmF0aW9uTWFuYWdlci5wcm90bxIE",
            "R2FtZSKZAQonUmVzb3VyY2VPcmRlckdlbmVyYXRpb25NYW5hZ2VyX0dhbWVE",
            "YXRhEhIKCk9CU09MRVRFXzAYASABKAUSGgoSbWF4SG91c2VUeXBlUmF0aW5n",
            "GAIgASgFEh0KFWtleXNIb3VzZUlEVG9NYXhMZXZlbBgDIAMoCRIfChd2YWx1",
            "ZXNIb3VzZUlEVG9NYXhMZXZlbBgEIAMoBWIGcHJvdG8z"));
      // The four names must match the message's fields in count and order, or construction fails.
      // The empty dependency array means no imported files.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.ResourceOrderGenerationManager_GameData), global::Game.ResourceOrderGenerationManager_GameData.Parser, new[]{ "OBSOLETE0", "MaxHouseTypeRating", "KeysHouseIDToMaxLevel", "ValuesHouseIDToMaxLevel" }, null, null, null)
          }));
    }
    #endregion
  }
}
