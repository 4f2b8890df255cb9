/*
 * Exposes the protobuf reflection descriptor for Game/AdTracker.proto, which registers
 * AdTracker_GameData with its parser and its KeyAdType and ValueAdAmount properties.
 */
using pbr = global::Google.Protobuf.Reflection;

namespace Game {

  /// <summary>Holder for reflection information generated from Game/AdTracker.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class AdTrackerReflection {

    /// <summary>File descriptor for Game/AdTracker.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The static constructor runs once, before the first read of Descriptor, so the getter never
    /// returns it unset.
    /// </summary>
    static AdTrackerReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRHYW1lL0FkVHJhY2tlci5wcm90bxIER2FtZSJAChJBZFRyYWNrZXJfR2Ft",
            "ZURhdGESEgoKa2V5X0FkVHlwZRgBIAMoBRIWCg52YWx1ZV9BZEFtb3VudBgC",
            "IAMoBWIGcHJvdG8z"));
      // The empty array means the descriptor is built with no dependency files.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.AdTracker_GameData), global::Game.AdTracker_GameData.Parser, new[] { "KeyAdType", "ValueAdAmount" }, null, null, null)
          }));
    }
  }
}
