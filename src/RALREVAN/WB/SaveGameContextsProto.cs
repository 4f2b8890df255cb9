/*
 * Defines a protobuf file descriptor and five message classes that bundle byte blobs into
 * world-state, queueable-action, resource-order, miscellaneous and foreign-world contexts. Every
 * property is a ByteString, so these messages carry whatever bytes they are given and do not
 * interpret them. The reflection class's static constructor decodes the embedded descriptor and
 * pairs each class with its parser and property names. Each class's Descriptor then picks its own
 * entry from MessageTypes by position. Every setter rejects null, so a field is cleared by
 * assigning ByteString.Empty.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class SaveGameContextsProtoReflection {

    /// <summary>
    /// This field is assigned once, inside the static constructor. Reading Descriptor from any
    /// message class below forces that constructor to run first, so callers never see it unset
    /// unless the constructor itself threw.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    /// <summary>
    /// Decodes the Base64 text joined from its pieces. A malformed chunk would make
    /// FromBase64String throw here, and every later use of these message types would then fail with
    /// TypeInitializationException.
    /// </summary>
    static SaveGameContextsProtoReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5XQi9TYXZlR2FtZUNvbnRleHRzUHJvdG8ucHJvdG8SBk1UTC5XQiKkAQoV",
            "V29ybGRTdGF0ZUNvbnRleHREYXRhEiQKHHdvcmxkTWFwRXhwYW5zaW9uTWFu",
            "YWdlckRhdGEYASABKAwSHwoXd29ybGRTdXJmYWNlTWFuYWdlckRhdGEYAiAB",
            "KAwSIgoaYnVpbGRpbmdTdG9yYWdlTWFuYWdlckRhdGEYAyABKAwSIAoYcGVy",
            "c29uU3RvcmFnZU1hbmFnZXJEYXRhGAQgASgMIpIBChtRdWV1ZWFibGVBY3Rp",
            "b25zQ29udGV4dERhdGESGAoQcXVlc3RNYW5hZ2VyRGF0YRgBIAEoDBImCh5w",
            "cm9kdWN0aW9uU3RydWN0dXJlTWFuYWdlckRhdGEYAiABKAwSMQopaW50ZXJh",
            "Y3RpdmVEZWNvcmF0aW9uU3RydWN0dXJlTWFuYWdlckRhdGEYAyABKAwiuwEK",
            "GVJlc291cmNlT3JkZXJzQ29udGV4dERhdGESJQodcmVzb3VyY2VPcmRlckJv",
            "YXJkTWFuYWdlckRhdGEYASABKAwSJQodcmVzb3VyY2VPcmRlclNwYXduTWFu",
            "YWdlckRhdGEYAiABKAwSKQohdGltZWRDYXJnb1NoaXBtZW50UG9ydE1hbmFn",
            "ZXJEYXRhGAMgASgMEiUKHXRpbWVkQ2FyZ29TaGlwbWVudFNwYXduZXJEYXRh",
            "GAQgASgMIocECg9NaXNjQ29udGV4dERhdGESIgoabWVudVByZWZlcmVuY2Vz",
            "TWFuYWdlckRhdGEYASABKAwSHgoWYWNoaWV2ZW1lbnRNYW5hZ2VyRGF0YRgC",
            "IAEoDBIeChZidWlsZGluZ0FydE1hbmFnZXJEYXRhGAMgASgMEhgKEFZpc2l0",
            "TWFuYWdlckRhdGEYBCABKAwSKwojYnVpbGRpbmdVcGdyYWRlTWFuYWdlckRh",
            "dGFfT0JTT0xFVEUYBSABKAwSIgoaYnVpbGRpbmdVcGdyYWRlVHJhY2tlckRh",
            "dGEYBiABKAwSHgoWd29ybGRFZGl0b3JNYW5hZ2VyRGF0YRgHIAEoDBIbChNz",
            "ZXR0aW5nc01hbmFnZXJEYXRhGAggASgMEhsKE2lkZW50aXR5TWFuYWdlckRh",
            "dGEYCSABKAwSIAoYYnVpbGRpbmdPcmRlck1hbmFnZXJEYXRhGAogASgMEhIK",
            "Ck9CU09MRVRFXzAYCyABKAwSJAocYnVpbGRpbmdPcmRlckhlbHBNYW5hZ2Vy",
            "RGF0YRgMIAEoDBIrCiNidWlsZGluZ0NvbnN0cnVjdGlvbkhlbHBNYW5hZ2Vy",
            "RGF0YRgNIAEoDBIlCh1wcm9kdWN0aW9uUGlwZWxpbmVNYW5hZ2VyRGF0YRgO",
            "IAEoDBIbChNodWRFdmVudE1hbmFnZXJEYXRhGA8gASgMInMKG01pc2NGb3Jl",
            "aWduV29ybGRDb250ZXh0RGF0YRIbChNucGNXb3JsZE1hbmFnZXJEYXRhGAEg",
            "ASgMEh0KFXNvY2lhbEhlbHBNYW5hZ2VyRGF0YRgCIAEoDBIYChBWaXNpdE1h",
            "bmFnZXJEYXRhGAMgASgMYgZwcm90bzM="));
      // The five GeneratedClrTypeInfo entries run in the same order as the message indices used by
      // each class's Descriptor: WorldStateContextData is 0, QueueableActionsContextData 1,
      // ResourceOrdersContextData 2, MiscContextData 3 and MiscForeignWorldContextData 4. Each
      // name array must list the property names in the descriptor's field order. For example,
      // MiscContextData lists fifteen names, matching its fifteen properties.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(WorldStateContextData), WorldStateContextData.Parser, new[]{ "WorldMapExpansionManagerData", "WorldSurfaceManagerData", "BuildingStorageManagerData", "PersonStorageManagerData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(QueueableActionsContextData), QueueableActionsContextData.Parser, new[]{ "QuestManagerData", "ProductionStructureManagerData", "InteractiveDecorationStructureManagerData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(ResourceOrdersContextData), ResourceOrdersContextData.Parser, new[]{ "ResourceOrderBoardManagerData", "ResourceOrderSpawnManagerData", "TimedCargoShipmentPortManagerData", "TimedCargoShipmentSpawnerData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(MiscContextData), MiscContextData.Parser, new[]{ "MenuPreferencesManagerData", "AchievementManagerData", "BuildingArtManagerData", "VisitManagerData", "BuildingUpgradeManagerDataOBSOLETE", "BuildingUpgradeTrackerData", "WorldEditorManagerData", "SettingsManagerData", "IdentityManagerData", "BuildingOrderManagerData", "OBSOLETE0", "BuildingOrderHelpManagerData", "BuildingConstructionHelpManagerData", "ProductionPipelineManagerData", "HudEventManagerData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(MiscForeignWorldContextData), MiscForeignWorldContextData.Parser, new[]{ "NpcWorldManagerData", "SocialHelpManagerData", "VisitManagerData" }, null, null, null)
          }));
    }

  }

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed partial class WorldStateContextData : pb::IMessage<WorldStateContextData> {
  /// <summary>
  /// This parser is shared across all threads and callers. The lambda runs once per parse, so every
  /// ParseFrom result is a distinct WorldStateContextData instance.
  /// </summary>
  private static readonly pb::MessageParser<WorldStateContextData> _parser = new pb::MessageParser<WorldStateContextData>(() => new WorldStateContextData());
  public static pb::MessageParser<WorldStateContextData> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 0 matches the first GeneratedClrTypeInfo entry. Reordering messages in the descriptor
    // without updating these indices would make each class report another class's descriptor.
    get { return global::RALREVAN.WB.SaveGameContextsProtoReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor DescriptorForType {
    // Returns the same object as Descriptor, so both names resolve to MessageTypes[0].
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString WorldMapExpansionManagerData {
    get { return worldMapExpansionManagerData_; }
    set {
      // CheckNotNull throws ArgumentNullException for null, so a stored value is never null. An
      // empty ByteString is the way to clear the field.
      worldMapExpansionManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString WorldSurfaceManagerData {
    get { return worldSurfaceManagerData_; }
    set {
      worldSurfaceManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString BuildingStorageManagerData {
    get { return buildingStorageManagerData_; }
    set {
      buildingStorageManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString PersonStorageManagerData {
    // ByteString is immutable, so keeping the caller's reference cannot let later changes by that
    // caller alter this message's stored bytes.
    get { return personStorageManagerData_; }
    set {
      personStorageManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

}
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed partial class QueueableActionsContextData : pb::IMessage<QueueableActionsContextData> {
  private static readonly pb::MessageParser<QueueableActionsContextData> _parser = new pb::MessageParser<QueueableActionsContextData>(() => new QueueableActionsContextData());
  /// <summary>
  /// Exposes the shared parser that the registration in the static constructor also uses, so both
  /// paths build messages the same way.
  /// </summary>
  public static pb::MessageParser<QueueableActionsContextData> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 1 matches the second registration entry.
    get { return global::RALREVAN.WB.SaveGameContextsProtoReflection.Descriptor.MessageTypes[1]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor DescriptorForType {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString QuestManagerData {
    get { return questManagerData_; }
    set {
      questManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString ProductionStructureManagerData {
    get { return productionStructureManagerData_; }
    set {
      productionStructureManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString InteractiveDecorationStructureManagerData {
    get { return interactiveDecorationStructureManagerData_; }
    set {
      interactiveDecorationStructureManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

}
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed partial class ResourceOrdersContextData : pb::IMessage<ResourceOrdersContextData> {
  private static readonly pb::MessageParser<ResourceOrdersContextData> _parser = new pb::MessageParser<ResourceOrdersContextData>(() => new ResourceOrdersContextData());
  /// <summary>
  /// The parser's factory gives each parse a fresh ResourceOrdersContextData, so two parsed results
  /// never share field storage.
  /// </summary>
  public static pb::MessageParser<ResourceOrdersContextData> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 2 matches the third registration entry. Its name array lists this class's four
    // properties in field order.
    get { return global::RALREVAN.WB.SaveGameContextsProtoReflection.Descriptor.MessageTypes[2]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor DescriptorForType {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString ResourceOrderBoardManagerData {
    get { return resourceOrderBoardManagerData_; }
    set {
      resourceOrderBoardManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString ResourceOrderSpawnManagerData {
    get { return resourceOrderSpawnManagerData_; }
    set {
      resourceOrderSpawnManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString TimedCargoShipmentPortManagerData {
    get { return timedCargoShipmentPortManagerData_; }
    set {
      timedCargoShipmentPortManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString TimedCargoShipmentSpawnerData {
    get { return timedCargoShipmentSpawnerData_; }
    set {
      timedCargoShipmentSpawnerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

}
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed partial class MiscContextData : pb::IMessage<MiscContextData> {
  private static readonly pb::MessageParser<MiscContextData> _parser = new pb::MessageParser<MiscContextData>(() => new MiscContextData());
  /// <summary>
  /// MiscContextData has the largest name list in the registration, fifteen entries. A property
  /// added here needs a matching name at the matching position.
  /// </summary>
  public static pb::MessageParser<MiscContextData> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 3 matches the fourth registration entry.
    get { return global::RALREVAN.WB.SaveGameContextsProtoReflection.Descriptor.MessageTypes[3]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor DescriptorForType {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString MenuPreferencesManagerData {
    get { return menuPreferencesManagerData_; }
    set {
      menuPreferencesManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString AchievementManagerData {
    get { return achievementManagerData_; }
    set {
      achievementManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString BuildingArtManagerData {
    get { return buildingArtManagerData_; }
    set {
      buildingArtManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString VisitManagerData {
    get { return visitManagerData_; }
    set {
      visitManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString BuildingUpgradeManagerDataOBSOLETE {
    get { return buildingUpgradeManagerDataOBSOLETE_; }
    set {
      buildingUpgradeManagerDataOBSOLETE_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString BuildingUpgradeTrackerData {
    get { return buildingUpgradeTrackerData_; }
    set {
      buildingUpgradeTrackerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString WorldEditorManagerData {
    get { return worldEditorManagerData_; }
    set {
      worldEditorManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString SettingsManagerData {
    get { return settingsManagerData_; }
    set {
      settingsManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString IdentityManagerData {
    get { return identityManagerData_; }
    set {
      identityManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString BuildingOrderManagerData {
    get { return buildingOrderManagerData_; }
    set {
      buildingOrderManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString OBSOLETE0 {
    get { return oBSOLETE0_; }
    set {
      oBSOLETE0_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString BuildingOrderHelpManagerData {
    get { return buildingOrderHelpManagerData_; }
    set {
      buildingOrderHelpManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString BuildingConstructionHelpManagerData {
    get { return buildingConstructionHelpManagerData_; }
    set {
      buildingConstructionHelpManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString ProductionPipelineManagerData {
    get { return productionPipelineManagerData_; }
    set {
      productionPipelineManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString HudEventManagerData {
    get { return hudEventManagerData_; }
    set {
      hudEventManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

}
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed partial class MiscForeignWorldContextData : pb::IMessage<MiscForeignWorldContextData> {
  private static readonly pb::MessageParser<MiscForeignWorldContextData> _parser = new pb::MessageParser<MiscForeignWorldContextData>(() => new MiscForeignWorldContextData());
  /// <summary>
  /// Each parse through this parser creates a new MiscForeignWorldContextData via the factory
  /// lambda.
  /// </summary>
  public static pb::MessageParser<MiscForeignWorldContextData> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 4 is the last registered message. A sixth message would need a new registration entry
    // and index 5.
    get { return global::RALREVAN.WB.SaveGameContextsProtoReflection.Descriptor.MessageTypes[4]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor DescriptorForType {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString NpcWorldManagerData {
    get { return npcWorldManagerData_; }
    set {
      npcWorldManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString SocialHelpManagerData {
    get { return socialHelpManagerData_; }
    set {
      socialHelpManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.ByteString VisitManagerData {
    get { return visitManagerData_; }
    set {
      visitManagerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

}
#endregion

}

#endregion Designer generated code
