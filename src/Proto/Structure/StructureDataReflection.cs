#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Proto.Structure {

  /// <summary>Holder for reflection information generated from structure_data.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class StructureDataReflection {
    #region Descriptor
    /// <summary>File descriptor for structure_data.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the descriptor assigned in the static constructor. The runtime runs that
      // constructor before the first access to any static member of this class, so callers always
      // see a built descriptor. If the constructor threw, every access instead raises
      // TypeInitializationException.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor and never reassigned afterwards, so every caller
    /// shares one descriptor instance for the life of the process.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this type initializer once, and only one thread runs it. Its steps must
    /// stay in this order: the bytes are decoded before FromGeneratedCode reads them. A
    /// FormatException from malformed base64, or an error raised while building the descriptor, is
    /// not retried. It becomes a TypeInitializationException on this and every later access.
    /// </summary>
    static StructureDataReflection() {
      // String.Concat joins the chunks back into one base64 text before decoding. The chunks must
      // stay in their present order, because base64 decodes in four-character groups across the
      // whole string. The decoded bytes are a serialized descriptor of the .proto file. Editing
      // them by hand without changing the type list below puts the two out of step, and building
      // the descriptor then fails or maps fields wrongly.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRzdHJ1Y3R1cmVfZGF0YS5wcm90bxIPcHJvdG8uc3RydWN0dXJlIhwKBFZl",
            "YzISCQoBWBgBIAEoERIJCgFZGAIgASgRIjAKCVBoYXNlSW5mbxINCgVQaGFz",
            "ZRgBIAEoCRIUCgxTb3J0aW5nRGVwdGgYAiABKAUiywMKCEFydEFzc2V0Eg0K",
            "BUFzc2V0GAEgASgJEhEKCVN1YkZvbGRlchgCIAEoCRIMCgRUeXBlGAMgASgJ",
            "EgwKBEFuaW0YBCABKAkSEAoIVmlzdWFsSUQYBSABKAkSLQoOVUlfUGl4ZWxP",
            "ZmZzZXQYBiABKAsyFS5wcm90by5zdHJ1Y3R1cmUuVmVjMhITCgtMb2NhdGlv",
            "bklEUxgHIAMoCRISCgpTZWxlY3RhYmxlGAggASgIEhUKDURlY2FsQ2F0ZWdv",
            "cnkYCSABKAkSGwoTU2VsZWN0aW9uRW1pdHRlcklEcxgKIAMoCRIqCgZQaGFz",
            "ZXMYCyADKAsyGi5wcm90by5zdHJ1Y3R1cmUuUGhhc2VJbmZvEhcKD0hpZ2hs",
            "aWdodFBoYXNlcxgMIAMoCRIzChRQaXhlbExvY2F0aW9uX0NlbnRlchgNIAEo",
            "CzIVLnByb3RvLnN0cnVjdHVyZS5WZWMyEhQKDENvbG9yUHJvZmlsZRgOIAEo",
            "CRIXCg9BY3RpdmVJbnRlcnZhbHMYDyABKAkSHAoUQWN0aXZlSW50ZXJ2YWxz",
            "X0xpc3QYECADKAkSDgoGR3JvdW5kGBEgASgIEgwKBFNraW4YEiABKAkiTAoS",
            "UGVyc29uU29ydGluZ09yZGVyEgoKAklEGAEgASgFEioKBlBoYXNlcxgCIAMo",
            "CzIaLnByb3RvLnN0cnVjdHVyZS5QaGFzZUluZm8iewoGTWFya2VyEhIKCk1h",
            "cmtlck5hbWUYASABKAkSLQoOTm9ybWFsUG9zaXRpb24YAiABKAsyFS5wcm90",
            "by5zdHJ1Y3R1cmUuVmVjMhIuCg9GbGlwcGVkUG9zaXRpb24YAyABKAsyFS5w",
            "cm90by5zdHJ1Y3R1cmUuVmVjMiJLCgtHcmlkU3F1YXJlcxIRCglQaGFzZU5h",
            "bWUYASABKAkSKQoKR3JpZE9mZnNldBgCIAMoCzIVLnByb3RvLnN0cnVjdHVy",
            "ZS5WZWMyIk8KCUFuaW1HcmFwaBIMCgROYW1lGAEgASgJEjQKCURpcmVjdGlv",
            "bhgCIAEoDjIhLnByb3RvLnN0cnVjdHVyZS5Qcm90b0NvbXBhc3M4V2F5IjAK",
            "DkN1c3RvbVByb3BlcnR5EgwKBE5hbWUYASABKAkSEAoIUHJvcGVydHkYAiAB",
            "KAki1QIKBVBvaW50EgoKAklEGAEgASgJEiUKBkNlbnRlchgCIAEoCzIVLnBy",
            "b3RvLnN0cnVjdHVyZS5WZWMyEioKC1BpeGVsQ2VudGVyGAMgASgLMhUucHJv",
            "dG8uc3RydWN0dXJlLlZlYzISFAoMV2FpdER1cmF0aW9uGAQgASgJEi4KCkFu",
            "aW1HcmFwaHMYBSADKAsyGi5wcm90by5zdHJ1Y3R1cmUuQW5pbUdyYXBoEhMK",
            "C0NhblNwYXduUGVkGAYgASgIEg4KBlBoYXNlcxgHIAMoCRIOCgZQU09fSUQY",
            "CCABKAUSGgoSRW5hYmxlT25fVmlzdWFsSURzGAkgAygJEhsKE0Rpc2FibGVP",
            "bl9WaXN1YWxJRHMYCiADKAkSOQoQQ3VzdG9tUHJvcGVydGllcxgLIAMoCzIf",
            "LnByb3RvLnN0cnVjdHVyZS5DdXN0b21Qcm9wZXJ0eSLVAQoHRW1pdHRlchIK",
            "CgJJRBgBIAEoCRIQCghFZmZlY3RJRBgCIAEoCRIlCgZDZW50ZXIYAyABKAsy",
            "FS5wcm90by5zdHJ1Y3R1cmUuVmVjMhIqCgtQaXhlbENlbnRlchgEIAEoCzIV",
            "LnByb3RvLnN0cnVjdHVyZS5WZWMyEg4KBlBoYXNlcxgFIAMoCRIOCgZQU09f",
            "SUQYBiABKAUSOQoQQ3VzdG9tUHJvcGVydGllcxgHIAMoCzIfLnByb3RvLnN0",
            "cnVjdHVyZS5DdXN0b21Qcm9wZXJ0eSKpAgoIQ3Jvc3NpbmcSCgoCSUQYASAB",
            "KAkSLQoOUGl4ZWxMb2NhdGlvbjEYAiABKAsyFS5wcm90by5zdHJ1Y3R1cmUu",
            "VmVjMhItCg5QaXhlbExvY2F0aW9uMhgDIAEoCzIVLnByb3RvLnN0cnVjdHVy",
            "ZS5WZWMyEjQKFVBpeGVsTG9jYXRpb24xX0NlbnRlchgEIAEoCzIVLnByb3Rv",
            "LnN0cnVjdHVyZS5WZWMyEjQKFVBpeGVsTG9jYXRpb24yX0NlbnRlchgFIAEo",
            "CzIVLnByb3RvLnN0cnVjdHVyZS5WZWMyEg4KBlBoYXNlcxgGIAMoCRIaChJF",
            "bmFibGVPbl9WaXN1YWxJRHMYByADKAkSGwoTRGlzYWJsZU9uX1Zpc3VhbElE",
            "cxgIIAMoCSKlAQoEUGF0aBINCgVOb2RlcxgBIAMoCRIOCgZXZWlnaHQYAiAB",
            "KAUSDgoGUGhhc2VzGAMgAygJEhcKD0FjdGl2ZUludGVydmFscxgEIAEoCRIc",
            "ChRBY3RpdmVJbnRlcnZhbHNfTGlzdBgFIAMoCRIaChJFbmFibGVPbl9WaXN1",
            "YWxJRHMYBiADKAkSGwoTRGlzYWJsZU9uX1Zpc3VhbElEcxgHIAMoCSJFCglU",
            "aW1lT2ZEYXkSDgoGVGltZUlEGAEgASgJEhQKDEVhcmxpZXN0VGltZRgCIAEo",
            "CRISCgpMYXRlc3RUaW1lGAMgASgJImsKD0NvbGxpc2lvbkNpcmNsZRIqCgtQ",
            "aXhlbENlbnRlchgBIAEoCzIVLnByb3RvLnN0cnVjdHVyZS5WZWMyEiwKDVBp",
            "eGVsT25DaXJjbGUYAiABKAsyFS5wcm90by5zdHJ1Y3R1cmUuVmVjMiJTChJD",
            "b2xsaXNpb25XYWxsUG9pbnQSDwoHUG9pbnRJRBgBIAEoCRIsCg1QaXhlbFBv",
            "c2l0aW9uGAIgASgLMhUucHJvdG8uc3RydWN0dXJlLlZlYzIiZQoNQ29sbGlz",
            "aW9uV2FsbBIlCgZQb2ludHMYASABKAsyFS5wcm90by5zdHJ1Y3R1cmUuVmVj",
            "MhIVCg1CbG9ja0Zyb21MZWZ0GAIgASgIEhYKDkJsb2NrRnJvbVJpZ2h0GAMg",
            "ASgIIsMGCg1TdHJ1Y3R1cmVEYXRhEi0KDlRleHR1cmVTaXplXzR4GAEgASgL",
            "MhUucHJvdG8uc3RydWN0dXJlLlZlYzISJwoIR3JpZFNpemUYAiABKAsyFS5w",
            "cm90by5zdHJ1Y3R1cmUuVmVjMhInCghTbmFwU2l6ZRgDIAEoCzIVLnByb3Rv",
            "LnN0cnVjdHVyZS5WZWMyEhEKCUZsaXBwYWJsZRgEIAEoCBIsCglBcnRBc3Nl",
            "dHMYBSADKAsyGS5wcm90by5zdHJ1Y3R1cmUuQXJ0QXNzZXQSQAoTUGVyc29u",
            "U29ydGluZ09yZGVycxgGIAMoCzIjLnByb3RvLnN0cnVjdHVyZS5QZXJzb25T",
            "b3J0aW5nT3JkZXISMQoQRmxpcHBhYmxlTWFya2VycxgHIAMoCzIXLnByb3Rv",
            "LnN0cnVjdHVyZS5NYXJrZXISMwoNR3JpZE9jY2x1c2lvbhgIIAMoCzIcLnBy",
            "b3RvLnN0cnVjdHVyZS5HcmlkU3F1YXJlcxI4ChJHcmlkVG91Y2hEZXRlY3Rp",
            "b24YCSADKAsyHC5wcm90by5zdHJ1Y3R1cmUuR3JpZFNxdWFyZXMSJgoGUG9p",
            "bnRzGAogAygLMhYucHJvdG8uc3RydWN0dXJlLlBvaW50EioKCEVtaXR0ZXJz",
            "GAsgAygLMhgucHJvdG8uc3RydWN0dXJlLkVtaXR0ZXISLAoJQ3Jvc3Npbmdz",
            "GAwgAygLMhkucHJvdG8uc3RydWN0dXJlLkNyb3NzaW5nEiQKBVBhdGhzGA0g",
            "AygLMhUucHJvdG8uc3RydWN0dXJlLlBhdGgSLgoKVGltZXNPZkRheRgOIAMo",
            "CzIaLnByb3RvLnN0cnVjdHVyZS5UaW1lT2ZEYXkSOgoQQ29sbGlzaW9uQ2ly",
            "Y2xlcxgPIAMoCzIgLnByb3RvLnN0cnVjdHVyZS5Db2xsaXNpb25DaXJjbGUS",
            "QAoTQ29sbGlzaW9uV2FsbFBvaW50cxgQIAMoCzIjLnByb3RvLnN0cnVjdHVy",
            "ZS5Db2xsaXNpb25XYWxsUG9pbnQSNgoOQ29sbGlzaW9uV2FsbHMYESADKAsy",
            "Hi5wcm90by5zdHJ1Y3R1cmUuQ29sbGlzaW9uV2FsbCJOCghTcGVjRGF0YRIQ",
            "CghTcGVjTmFtZRgBIAEoCRIwCghTcGVjRGF0YRgCIAEoCzIeLnByb3RvLnN0",
            "cnVjdHVyZS5TdHJ1Y3R1cmVEYXRhIj8KE01lcmdlZFN0cnVjdHVyZURhdGES",
            "KAoFU3BlY3MYASADKAsyGS5wcm90by5zdHJ1Y3R1cmUuU3BlY0RhdGEqeAoQ",
            "UHJvdG9Db21wYXNzOFdheRIJCgVOb3J0aBAAEg0KCU5vcnRoRWFzdBABEggK",
            "BEVhc3QQAhINCglTb3V0aEVhc3QQAxIJCgVTb3V0aBAEEg0KCVNvdXRoV2Vz",
            "dBAFEggKBFdlc3QQBhINCglOb3J0aFdlc3QQB2IGcHJvdG8z"));
      // The empty FileDescriptor array means this file imports no other proto files. The first
      // argument registers the enum type. The message entries must appear in the same order the
      // messages are declared in the descriptor bytes. Each name array lists the C# property names
      // in field order; for example, Vec2 maps to X and Y. The three nulls mean no oneofs, nested
      // enums or nested types. SpecData_ has a trailing underscore because a C# member may not
      // share its enclosing type's name.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Proto.Structure.ProtoCompass8Way), }, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.Vec2), global::Proto.Structure.Vec2.Parser, new[]{ "X", "Y" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.PhaseInfo), global::Proto.Structure.PhaseInfo.Parser, new[]{ "Phase", "SortingDepth" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.ArtAsset), global::Proto.Structure.ArtAsset.Parser, new[]{ "Asset", "SubFolder", "Type", "Anim", "VisualID", "UIPixelOffset", "LocationIDS", "Selectable", "DecalCategory", "SelectionEmitterIDs", "Phases", "HighlightPhases", "PixelLocationCenter", "ColorProfile", "ActiveIntervals", "ActiveIntervalsList", "Ground", "Skin" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.PersonSortingOrder), global::Proto.Structure.PersonSortingOrder.Parser, new[]{ "ID", "Phases" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.Marker), global::Proto.Structure.Marker.Parser, new[]{ "MarkerName", "NormalPosition", "FlippedPosition" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.GridSquares), global::Proto.Structure.GridSquares.Parser, new[]{ "PhaseName", "GridOffset" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.AnimGraph), global::Proto.Structure.AnimGraph.Parser, new[]{ "Name", "Direction" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.CustomProperty), global::Proto.Structure.CustomProperty.Parser, new[]{ "Name", "Property" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.Point), global::Proto.Structure.Point.Parser, new[]{ "ID", "Center", "PixelCenter", "WaitDuration", "AnimGraphs", "CanSpawnPed", "Phases", "PSOID", "EnableOnVisualIDs", "DisableOnVisualIDs", "CustomProperties" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.Emitter), global::Proto.Structure.Emitter.Parser, new[]{ "ID", "EffectID", "Center", "PixelCenter", "Phases", "PSOID", "CustomProperties" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.Crossing), global::Proto.Structure.Crossing.Parser, new[]{ "ID", "PixelLocation1", "PixelLocation2", "PixelLocation1Center", "PixelLocation2Center", "Phases", "EnableOnVisualIDs", "DisableOnVisualIDs" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.Path), global::Proto.Structure.Path.Parser, new[]{ "Nodes", "Weight", "Phases", "ActiveIntervals", "ActiveIntervalsList", "EnableOnVisualIDs", "DisableOnVisualIDs" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.TimeOfDay), global::Proto.Structure.TimeOfDay.Parser, new[]{ "TimeID", "EarliestTime", "LatestTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.CollisionCircle), global::Proto.Structure.CollisionCircle.Parser, new[]{ "PixelCenter", "PixelOnCircle" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.CollisionWallPoint), global::Proto.Structure.CollisionWallPoint.Parser, new[]{ "PointID", "PixelPosition" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.CollisionWall), global::Proto.Structure.CollisionWall.Parser, new[]{ "Points", "BlockFromLeft", "BlockFromRight" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.StructureData), global::Proto.Structure.StructureData.Parser, new[]{ "TextureSize4X", "GridSize", "SnapSize", "Flippable", "ArtAssets", "PersonSortingOrders", "FlippableMarkers", "GridOcclusion", "GridTouchDetection", "Points", "Emitters", "Crossings", "Paths", "TimesOfDay", "CollisionCircles", "CollisionWallPoints", "CollisionWalls" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.SpecData), global::Proto.Structure.SpecData.Parser, new[]{ "SpecName", "SpecData_" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Proto.Structure.MergedStructureData), global::Proto.Structure.MergedStructureData.Parser, new[]{ "Specs" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
