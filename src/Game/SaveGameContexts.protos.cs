using pbr = global::Google.Protobuf.Reflection;

namespace Game {

  /// <summary>Holder for reflection information generated from Game/SaveGameContextsProto.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class SaveGameContextsProtoReflection {
    #region Descriptor
    /// <summary>File descriptor for Game/SaveGameContextsProto.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// This runs once per process, on first use of this class. Any exception here surfaces as a
    /// TypeInitializationException, after which the type stays unusable.
    /// </summary>
    static SaveGameContextsProtoReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiBHYW1lL1NhdmVHYW1lQ29udGV4dHNQcm90by5wcm90bxIER2FtZSL5BAoP",
            "R2FtZUNvbnRleHREYXRhEhgKEGJvYXJkTWFuYWdlckRhdGEYASABKAwSGQoR",
            "Y2FyZEludmVudG9yeURhdGEYAiABKAwSHgoWY29sbGVjdGlibGVNYW5hZ2Vy",
            "RGF0YRgDIAEoDBIbChN0dXRvcmlhbE1hbmFnZXJEYXRhGAQgASgMEhcKD2Rp",
            "Y2VNYW5hZ2VyRGF0YRgFIAEoDBIXCg9zaGlwTWFuYWdlckRhdGEYBiABKAwS",
            "IgoaaW5jZW50aXZpemVkQWRzTWFuYWdlckRhdGEYByABKAwSGwoTZGljZVJv",
            "bGxNYW5hZ2VyRGF0YRgIIAEoDBIoCiBjdW11bGF0aXZlRnJlZVBhcmtpbmdN",
            "YW5hZ2VyRGF0YRgJIAEoDBIVCg1hZFRyYWNrZXJEYXRhGAogASgMEiAKGHJh",
            "dGluZ3NQcm9tcHRNYW5hZ2VyRGF0YRgLIAEoDBIcChRwZXJQbGF5ZXJNYW5h",
            "Z2VyRGF0YRgMIAEoDBIfChd0dW5pbmdDaGFuZ2VNYW5hZ2VyRGF0YRgNIAEo",
            "DBIhChlib2FyZEdhbWVQcmVzZW50YXRpb25EYXRhGA4gASgMEiAKGHBlbm55",
            "c1BhcmNlbHNNYW5hZ2VyRGF0YRgPIAEoDBIqCiJyZXNvdXJjZU9yZGVyR2Vu",
            "ZXJhdGlvbk1hbmFnZXJEYXRhGBAgASgMEi0KJWluaXRpYWxQcm9kdWN0aW9u",
            "U3RydWN0dXJlTWFuYWdlckRhdGEYESABKAwSGAoQZmx5SW5NYW5hZ2VyRGF0",
            "YRgSIAEoDBIlCh1tdGxBcHBOb3RpZmljYXRpb25NYW5hZ2VyRGF0YRgTIAEo",
            "DCJ7ChtHYW1lRm9yZWlnbldvcmxkQ29udGV4dERhdGESIQoZZnJlZVBhcmtp",
            "bmdDYXJNYW5hZ2VyRGF0YRgBIAEoDBIfChdqYWlsYmlyZEpha2VNYW5hZ2Vy",
            "RGF0YRgCIAEoDBIYChBwYXJ0eU1hbmFnZXJEYXRhGAMgASgMIjAKEk1ldHJp",
            "Y3NDb250ZXh0RGF0YRIaChJtZXRyaWNzTWFuYWdlckRhdGEYASABKAxiBnBy",
            "b3RvMw=="));
      // The three GeneratedClrTypeInfo entries must follow the order the messages are declared in the
      // encoded schema: GameContextData, then GameForeignWorldContextData, then
      // MetricsContextData. Each name list must likewise match that message's fields in count and
      // order, or descriptor construction fails. No dependency array is given, so the schema
      // imports no other proto file. Only reflection metadata is registered here; each manager's
      // state is carried in the message fields, and its contents are read elsewhere.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.GameContextData), global::Game.GameContextData.Parser, new[]{ "BoardManagerData", "CardInventoryData", "CollectibleManagerData", "TutorialManagerData", "DiceManagerData", "ShipManagerData", "IncentivizedAdsManagerData", "DiceRollManagerData", "CumulativeFreeParkingManagerData", "AdTrackerData", "RatingsPromptManagerData", "PerPlayerManagerData", "TuningChangeManagerData", "BoardGamePresentationData", "PennysParcelsManagerData", "ResourceOrderGenerationManagerData", "InitialProductionStructureManagerData", "FlyInManagerData", "RalrevanAppNotificationManagerData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.GameForeignWorldContextData), global::Game.GameForeignWorldContextData.Parser, new[]{ "FreeParkingCarManagerData", "JailbirdJakeManagerData", "PartyManagerData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.MetricsContextData), global::Game.MetricsContextData.Parser, new[]{ "MetricsManagerData" }, null, null, null)
          }));
    }
    #endregion
  }
}
