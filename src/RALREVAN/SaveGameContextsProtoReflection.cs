/*
 * Builds the protobuf file descriptor for three message types once per process and exposes it
 * through a static property. The static constructor decodes an embedded Base64 block and passes it
 * to FileDescriptor.FromGeneratedCode with no dependencies and each message's CLR type, parser and
 * property names.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN {

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public static class SaveGameContextsProtoReflection {
  #region Descriptor
  /// <summary>
  /// Assigned only in the static constructor, which runs before Descriptor can first be read.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  static SaveGameContextsProtoReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CiBCYXNlL1NhdmVHYW1lQ29udGV4dHNQcm90by5wcm90bxIDTVRMIosBCh1T",
          "YXZlVXBncmFkZVZlcnNpb25Db250ZXh0RGF0YRIaChJzYXZlVXBncmFkZVZl",
          "cnNpb24YASABKAUSEgoKT0JTT0xFVEVfMBgCIAEoCRIbChNzYXZlR2FtZVZl",
          "cnNpb25LZXlzGAMgAygJEh0KFXNhdmVHYW1lVmVyc2lvblZhbHVlcxgEIAMo",
          "CSJxChRSZXNvdXJjZXNDb250ZXh0RGF0YRIbChNyZXNvdXJjZU1hbmFnZXJE",
          "YXRhGAEgASgMEhgKEGxldmVsTWFuYWdlckRhdGEYAiABKAwSIgoac3RvcmFn",
          "ZUNhcGFjaXR5TWFuYWdlckRhdGEYAyABKAwiRgoPVGltZUNvbnRleHREYXRh",
          "EhcKD3RpbWVNYW5hZ2VyRGF0YRgBIAEoDBIaChJwZXJpb2RpY0V2ZW50c0Rh",
          "dGEYAiABKAxiBnByb3RvMw=="));
    // Property names are matched to message fields by position, so their order must follow the
    // field order in the decoded descriptor. The trailing nulls mean these messages declare no
    // oneofs, enums or nested types.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.SaveUpgradeVersionContextData), global::RALREVAN.SaveUpgradeVersionContextData.Parser, new[]{ "SaveUpgradeVersion", "OBSOLETE0", "SaveGameVersionKeys", "SaveGameVersionValues" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.ResourcesContextData), global::RALREVAN.ResourcesContextData.Parser, new[]{ "ResourceManagerData", "LevelManagerData", "StorageCapacityManagerData" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.TimeContextData), global::RALREVAN.TimeContextData.Parser, new[]{ "TimeManagerData", "PeriodicEventsData" }, null, null, null)
        }));
  }
  #endregion
  /// <summary>
  /// Every caller gets the same shared descriptor instance.
  /// </summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
}

#endregion
}
#endregion Designer generated code
