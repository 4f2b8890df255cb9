#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

  /// <summary>Holder for reflection information generated from Game/Metrics.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class MetricsReflection {
    #region Descriptor
    /// <summary>File descriptor for Game/Metrics.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property is what triggers the static constructor, so callers never see the
      // field before it is assigned. If building the descriptor throws, the runtime reports a
      // TypeInitializationException on this access and on every later access to the class.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and never changed afterwards, so every caller shares
    /// the same descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// A static constructor runs at most once per application domain, and the CLR runs it under a
    /// lock before the first static member access, so concurrent first reads of Descriptor do not
    /// build the descriptor twice.
    /// </summary>
    static MetricsReflection() {
      // The serialized descriptor is stored as a sequence of base64 chunks; string.Concat joins
      // them in order before decoding. Dropping, splitting or reordering any chunk corrupts the
      // bytes, and Convert.FromBase64String then throws a FormatException or FromGeneratedCode
      // fails to parse the result.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJHYW1lL01ldHJpY3MucHJvdG8SBEdhbWUiUAoSTWV0cmljc01hbmFnZXJE",
            "YXRhEhcKD2dhbWVNZXRyaWNzRGF0YRgBIAEoDBIhChludW1DbGVhcmFibGVz",
            "SW5GcmVzaFdvcmxkGAIgASgFIisKD0dhbWVNZXRyaWNzRGF0YRIYChBsZXZl",
            "bE1ldHJpY3NEYXRhGAEgASgMItgFChBMZXZlbE1ldHJpY3NEYXRhEhsKE2N1",
            "cnJlbmN5TWV0cmljc0RhdGEYASABKAwSHAoUcmVzb3VyY2VzTWV0cmljc0Rh",
            "dGEYAiABKAwSGgoSc3RvcmFnZU1ldHJpY3NEYXRhGAMgASgMEhcKD3RpbWVN",
            "ZXRyaWNzRGF0YRgEIAEoDBIdChV3b3JsZFN0YXRlTWV0cmljc0RhdGEYBSAB",
            "KAwSHAoUbnVtSG91c2VPcmRlcnNGaWxsZWQYBiABKAUSHwoXbnVtUmFpbHJv",
            "YWRPcmRlcnNGaWxsZWQYByABKAUSHAoUcmVudFN0cnVjdHVyZXNQbGFjZWQY",
            "CCADKAUSIgoacHJvZHVjdGlvblN0cnVjdHVyZXNQbGFjZWQYCSADKAUSJQod",
            "YnVpbGRpbmdzRmluaXNoZWRDb25zdHJ1Y3Rpb24YCiADKAUSIwobbGFuZG1h",
            "cmtzU3RhcnRlZFJlc3RvcmF0aW9uGAsgAygFEiQKHGxhbmRtYXJrc0Zpbmlz",
            "aGVkUmVzdG9yYXRpb24YDCADKAUSNwova2V5c19Qcm9kdWN0aW9uR29vZFN0",
            "YXRUeXBlVG9Qcm9kdWN0aW9uR29vZERhdGEYDSADKAUSYgoxdmFsdWVzX1By",
            "b2R1Y3Rpb25Hb29kU3RhdFR5cGVUb1Byb2R1Y3Rpb25Hb29kRGF0YRgOIAMo",
            "CzInLkdhbWUuUHJvZHVjdGlvbkdvb2RTdGF0VHlwZVRvVmFsdWVEYXRhEjwK",
            "NGtleXNfUHJvZHVjdGlvbkdvb2RTdGF0VHlwZVRvUHJvZHVjdGlvblN0cnVj",
            "dHVyZURhdGEYDyADKAUSZwo2dmFsdWVzX1Byb2R1Y3Rpb25Hb29kU3RhdFR5",
            "cGVUb1Byb2R1Y3Rpb25TdHJ1Y3R1cmVEYXRhGBAgAygLMicuR2FtZS5Qcm9k",
            "dWN0aW9uR29vZFN0YXRUeXBlVG9WYWx1ZURhdGEirAEKIVByb2R1Y3Rpb25H",
            "b29kU3RhdFR5cGVUb1ZhbHVlRGF0YRIyCiprZXlzX1Byb2R1Y3Rpb25Hb29k",
            "Q291bnRpbmdUeXBlVG9FbnRyeURhdGEYASADKAUSUwosdmFsdWVzX1Byb2R1",
            "Y3Rpb25Hb29kQ291bnRpbmdUeXBlVG9FbnRyeURhdGEYAiADKAsyHS5HYW1l",
            "LlJlc291cmNlQ29kZVRvVmFsdWVEYXRhIosCChNDdXJyZW5jeU1ldHJpY3NE",
            "YXRhEi8KJ2tleXNfUmVzb3VyY2VDb2Rlc1RvRGF0YVNhbXBsaW5nQW1vdW50",
            "cxgBIAMoCRJQCil2YWx1ZXNfUmVzb3VyY2VDb2Rlc1RvRGF0YVNhbXBsaW5n",
            "QW1vdW50cxgCIAMoCzIdLkdhbWUuU2FtcGxpbmdUeXBlVG9WYWx1ZURhdGES",
            "KQoha2V5c19SZXNvdXJjZUNvZGVzVG9BdmVyYWdpbmdJbmZvGAMgAygJEkYK",
            "I3ZhbHVlc19SZXNvdXJjZUNvZGVzVG9BdmVyYWdpbmdJbmZvGAQgAygLMhku",
            "R2FtZS5BdmVyYWdlT3ZlclRpbWVEYXRhIkQKF1NhbXBsaW5nVHlwZVRvVmFs",
            "dWVEYXRhEhkKEWRhdGFTYW1wbGluZ1R5cGVzGAEgAygFEg4KBnZhbHVlcxgC",
            "IAMoAyKcAgoUUmVzb3VyY2VzTWV0cmljc0RhdGESLQola2V5c19SZXdhcmRU",
            "eXBlc1RvUmVzb3VyY2VDb2RlQW1vdW50cxgBIAMoBRJOCid2YWx1ZXNfUmV3",
            "YXJkVHlwZXNUb1Jlc291cmNlQ29kZUFtb3VudHMYAiADKAsyHS5HYW1lLlJl",
            "c291cmNlQ29kZVRvVmFsdWVEYXRhEjEKKWtleXNfUmV3YXJkVHlwZXNUb1Jl",
            "c291cmNlQ29kZU9jY3VycmVuY2VzGAMgAygFElIKK3ZhbHVlc19SZXdhcmRU",
            "eXBlc1RvUmVzb3VyY2VDb2RlT2NjdXJyZW5jZXMYBCADKAsyHS5HYW1lLlJl",
            "c291cmNlQ29kZVRvVmFsdWVEYXRhIkAKF1Jlc291cmNlQ29kZVRvVmFsdWVE",
            "YXRhEhUKDXJlc291cmNlQ29kZXMYASADKAkSDgoGdmFsdWVzGAIgAygDIpEC",
            "ChJTdG9yYWdlTWV0cmljc0RhdGESLAoka2V5c19TdG9yYWdlSURUb0NhcGFj",
            "aXR5RGF0YVNhbXBsaW5nGAEgAygFElEKJnZhbHVlc19TdG9yYWdlSURUb0Nh",
            "cGFjaXR5RGF0YVNhbXBsaW5nGAIgAygLMiEuR2FtZS5TdG9yYWdlQ2FwYWNp",
            "dHlTYW1wbGluZ0RhdGESKQoha2V5c19TdG9yYWdlSURUb0NhcGFjaXR5QXZl",
            "cmFnaW5nGAMgAygFEk8KI3ZhbHVlc19TdG9yYWdlSURUb0NhcGFjaXR5QXZl",
            "cmFnaW5nGAQgAygLMiIuR2FtZS5TdG9yYWdlQ2FwYWNpdHlBdmVyYWdpbmdE",
            "YXRhIpYBChtTdG9yYWdlQ2FwYWNpdHlTYW1wbGluZ0RhdGESKgoia2V5c19D",
            "YXBhY2l0eVRvRGF0YVNhbXBsaW5nQW1vdW50cxgBIAMoBRJLCiR2YWx1ZXNf",
            "Q2FwYWNpdHlUb0RhdGFTYW1wbGluZ0Ftb3VudHMYAiADKAsyHS5HYW1lLlNh",
            "bXBsaW5nVHlwZVRvVmFsdWVEYXRhIocBChxTdG9yYWdlQ2FwYWNpdHlBdmVy",
            "YWdpbmdEYXRhEiQKHGtleXNfQ2FwYWNpdHlUb0F2ZXJhZ2luZ0luZm8YASAD",
            "KAUSQQoedmFsdWVzX0NhcGFjaXR5VG9BdmVyYWdpbmdJbmZvGAIgAygLMhku",
            "R2FtZS5BdmVyYWdlT3ZlclRpbWVEYXRhInMKD1RpbWVNZXRyaWNzRGF0YRIS",
            "CgpzY3JlZW5UaW1lGAEgASgFEhAKCHJlc3RUaW1lGAIgASgFEh0KFW51bVNj",
            "cmVlbkFkdmFuY2VtZW50cxgDIAEoBRIbChNudW1SZXN0QWR2YW5jZW1lbnRz",
            "GAQgASgFIkYKFVdvcmxkU3RhdGVNZXRyaWNzRGF0YRIWCg5rZXlzX1N0YXRU",
            "eXBlcxgBIAMoBRIVCg12YWx1ZXNfQ291bnRzGAIgAygFIm8KE0F2ZXJhZ2VP",
            "dmVyVGltZURhdGESFQoNdGltZU9mTGFzdFNldBgBIAEoBRIUCgxsYXN0VmFs",
            "dWVTZXQYAiABKAMSGAoQdmFsdWVUaW1lUHJvZHVjdBgDIAEoAxIRCgl0b3Rh",
            "bFRpbWUYBCABKAViBnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.MetricsManagerData), global::Game.MetricsManagerData.Parser, new[]{ "GameMetricsData", "NumClearablesInFreshWorld" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.GameMetricsData), global::Game.GameMetricsData.Parser, new[]{ "LevelMetricsData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.LevelMetricsData), global::Game.LevelMetricsData.Parser, new[]{ "CurrencyMetricsData", "ResourcesMetricsData", "StorageMetricsData", "TimeMetricsData", "WorldStateMetricsData", "NumHouseOrdersFilled", "NumRailroadOrdersFilled", "RentStructuresPlaced", "ProductionStructuresPlaced", "BuildingsFinishedConstruction", "LandmarksStartedRestoration", "LandmarksFinishedRestoration", "KeysProductionGoodStatTypeToProductionGoodData", "ValuesProductionGoodStatTypeToProductionGoodData", "KeysProductionGoodStatTypeToProductionStructureData", "ValuesProductionGoodStatTypeToProductionStructureData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.ProductionGoodStatTypeToValueData), global::Game.ProductionGoodStatTypeToValueData.Parser, new[]{ "KeysProductionGoodCountingTypeToEntryData", "ValuesProductionGoodCountingTypeToEntryData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.CurrencyMetricsData), global::Game.CurrencyMetricsData.Parser, new[]{ "KeysResourceCodesToDataSamplingAmounts", "ValuesResourceCodesToDataSamplingAmounts", "KeysResourceCodesToAveragingInfo", "ValuesResourceCodesToAveragingInfo" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.SamplingTypeToValueData), global::Game.SamplingTypeToValueData.Parser, new[]{ "DataSamplingTypes", "Values" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.ResourcesMetricsData), global::Game.ResourcesMetricsData.Parser, new[]{ "KeysRewardTypesToResourceCodeAmounts", "ValuesRewardTypesToResourceCodeAmounts", "KeysRewardTypesToResourceCodeOccurrences", "ValuesRewardTypesToResourceCodeOccurrences" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.ResourceCodeToValueData), global::Game.ResourceCodeToValueData.Parser, new[]{ "ResourceCodes", "Values" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.StorageMetricsData), global::Game.StorageMetricsData.Parser, new[]{ "KeysStorageIDToCapacityDataSampling", "ValuesStorageIDToCapacityDataSampling", "KeysStorageIDToCapacityAveraging", "ValuesStorageIDToCapacityAveraging" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.StorageCapacitySamplingData), global::Game.StorageCapacitySamplingData.Parser, new[]{ "KeysCapacityToDataSamplingAmounts", "ValuesCapacityToDataSamplingAmounts" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.StorageCapacityAveragingData), global::Game.StorageCapacityAveragingData.Parser, new[]{ "KeysCapacityToAveragingInfo", "ValuesCapacityToAveragingInfo" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.TimeMetricsData), global::Game.TimeMetricsData.Parser, new[]{ "ScreenTime", "RestTime", "NumScreenAdvancements", "NumRestAdvancements" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.WorldStateMetricsData), global::Game.WorldStateMetricsData.Parser, new[]{ "KeysStatTypes", "ValuesCounts" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.AverageOverTimeData), global::Game.AverageOverTimeData.Parser, new[]{ "TimeOfLastSet", "LastValueSet", "ValueTimeProduct", "TotalTime" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
