/*
 * Holds the protobuf reflection descriptor for two messages in the Game namespace,
 * ProductionStructure_RecyclingLotData and ProductionStructureManager_GameData. The static
 * constructor runs on first access to the class, converts the Base64 text to bytes and hands them,
 * with both message types and their parsers, to the protobuf runtime. Descriptor then returns that
 * cached FileDescriptor.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

  /// <summary>Summary description ProductionStructure.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class ProductionStructureReflection {

    #region Descriptor
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Reading this property runs the static constructor first, so callers never see the field
    /// unset.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    static ProductionStructureReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5HYW1lL1Byb2R1Y3Rpb25TdHJ1Y3R1cmUucHJvdG8SBEdhbWUiWAokUHJv",
            "ZHVjdGlvblN0cnVjdHVyZV9SZWN5Y2xpbmdMb3REYXRhEhAKCGJhc2VEYXRh",
            "GAEgASgMEh4KFm1vbWVudEZvclRydWNrVG9SZXR1cm4YAiABKAUiVwojUHJv",
            "ZHVjdGlvblN0cnVjdHVyZU1hbmFnZXJfR2FtZURhdGESEAoIYmFzZURhdGEY",
            "ASABKAwSHgoWbGV2ZWxVcGdyYWRlc1Byb2Nlc3NlZBgCIAMoBWIGcHJvdG8z"));
      // The two type entries stay in the order their messages appear in the descriptor bytes,
      // because the runtime matches them by position.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.ProductionStructure_RecyclingLotData), global::Game.ProductionStructure_RecyclingLotData.Parser, new[]{ "BaseData", "MomentForTruckToReturn" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.ProductionStructureManager_GameData), global::Game.ProductionStructureManager_GameData.Parser, new[]{ "BaseData", "LevelUpgradesProcessed" }, null, null, null)
          }));
    }
    #endregion

  }

}

#endregion Designer generated code
