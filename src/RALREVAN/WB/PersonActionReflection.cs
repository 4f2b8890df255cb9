#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB {

  /// <summary>Holder for reflection information generated from WB/PersonAction.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class PersonActionReflection {

    #region Descriptor
    /// <summary>File descriptor for WB/PersonAction.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field set in the static constructor. The runtime runs that constructor before
      // this getter first executes. If the constructor threw, each access raises
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only by the static constructor, and nothing else in this class writes it.
    /// </summary>
    static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once, before the first use of the class, so the descriptor is
    /// built a single time and shared by all readers.
    /// </summary>
    static PersonActionReflection() {
      // The string pieces are joined before decoding, so their order matters. Any change to the
      // bytes changes what FromGeneratedCode parses, and the result must stay in step with the
      // type list below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVXQi9QZXJzb25BY3Rpb24ucHJvdG8SBk1UTC5XQhoRQmFzZS9WZWN0b3Iu",
            "cHJvdG8iKAoQUGVyc29uQWN0aW9uRGF0YRIUCgxhY3Rpb25UeXBlSUQYASAB",
            "KAUiuQIKFVBlcnNvbkFjdGlvbl9GbGVlRGF0YRIQCghiYXNlRGF0YRgBIAEo",
            "DBIwChZncmlkTG9jYXRpb25Ub0ZsZWVGcm9tGAIgASgLMhAuTVRMLlZlY3Rv",
            "cjJEYXRhEjIKGGdyaWRMb2NhdGlvblRvUnVuVG93YXJkcxgDIAEoCzIQLk1U",
            "TC5WZWN0b3IyRGF0YRIrChFncmlkTG9jYXRpb25TdGFydBgEIAEoCzIQLk1U",
            "TC5WZWN0b3IyRGF0YRIpCg9ncmlkTG9jYXRpb25FbmQYBSABKAsyEC5NVEwu",
            "VmVjdG9yMkRhdGESOgogZ3JpZExvY2F0aW9uQ29sbGlzaW9uTW9kaWZpZWRF",
            "bmQYBiABKAsyEC5NVEwuVmVjdG9yMkRhdGESFAoMZmxlZURpc3RhbmNlGAcg",
            "ASgCIooBChVQZXJzb25BY3Rpb25fVHVybkRhdGESEAoIYmFzZURhdGEYASAB",
            "KAwSGwoTc3RhcnRpbmdGYWNpbmdBbmdsZRgCIAEoAhIaChJkZXNpcmVkRmFj",
            "aW5nQW5nbGUYAyABKAISEQoJdG90YWxUaW1lGAQgASgCEhMKC2VsYXBzZWRU",
            "aW1lGAUgASgCIjsKFVBlcnNvbkFjdGlvbl9XYWl0RGF0YRIQCghiYXNlRGF0",
            "YRgBIAEoDBIQCgh3YWl0VGltZRgCIAEoAiKYAQoVUGVyc29uQWN0aW9uX1dh",
            "bGtEYXRhEhAKCGJhc2VEYXRhGAEgASgMEiUKC2Rlc3RpbmF0aW9uGAIgASgL",
            "MhAuTVRMLlZlY3RvcjJEYXRhEh0KFWFsd2F5c0ZhY2VEZXN0aW5hdGlvbhgD",
            "IAEoCBIVCg10b3RhbERpc3RhbmNlGAQgASgCEhAKCHByb2dyZXNzGAUgASgC",
            "Is0CCiJQZXJzb25BY3Rpb25fV2Fsa0NpcmN1bGFyQ3VydmVEYXRhEhAKCGJh",
            "c2VEYXRhGAEgASgMEiUKC2Rlc3RpbmF0aW9uGAIgASgLMhAuTVRMLlZlY3Rv",
            "cjJEYXRhEikKD2luaXRpYWxQb3NpdGlvbhgDIAEoCzIQLk1UTC5WZWN0b3Iy",
            "RGF0YRIdChVhbHdheXNGYWNlRGVzdGluYXRpb24YBCABKAgSFQoNdG90YWxE",
            "aXN0YW5jZRgFIAEoAhIQCghwcm9ncmVzcxgGIAEoAhImCgxjaXJjbGVDZW50",
            "ZXIYByABKAsyEC5NVEwuVmVjdG9yMkRhdGESDgoGcmFkaXVzGAggASgCEhQK",
            "DGN1cnJlbnRBbmdsZRgJIAEoAhIYChBkaXN0YW5jZVRyYXZlbGVkGAogASgC",
            "EhMKC2lzQ2xvY2t3aXNlGAsgASgIYgZwcm90bzM="));
      // The dependency array supplies the imported vector descriptor, which must already be built.
      // Each type entry pairs a message class with its parser and property names, listed in field
      // order. The trailing nulls mean no oneofs, nested enums or nested types, and the leading
      // null means no top-level enums.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::RALREVAN.WB.VectorReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersonActionData), global::RALREVAN.WB.PersonActionData.Parser, new[]{ "ActionTypeID" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersonAction_FleeData), global::RALREVAN.WB.PersonAction_FleeData.Parser, new[]{ "BaseData", "GridLocationToFleeFrom", "GridLocationToRunTowards", "GridLocationStart", "GridLocationEnd", "GridLocationCollisionModifiedEnd", "FleeDistance" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersonAction_TurnData), global::RALREVAN.WB.PersonAction_TurnData.Parser, new[]{ "BaseData", "StartingFacingAngle", "DesiredFacingAngle", "TotalTime", "ElapsedTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersonAction_WaitData), global::RALREVAN.WB.PersonAction_WaitData.Parser, new[]{ "BaseData", "WaitTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersonAction_WalkData), global::RALREVAN.WB.PersonAction_WalkData.Parser, new[]{ "BaseData", "Destination", "AlwaysFaceDestination", "TotalDistance", "Progress" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB.PersonAction_WalkCircularCurveData), global::RALREVAN.WB.PersonAction_WalkCircularCurveData.Parser, new[]{ "BaseData", "Destination", "InitialPosition", "AlwaysFaceDestination", "TotalDistance", "Progress", "CircleCenter", "Radius", "CurrentAngle", "DistanceTraveled", "IsClockwise" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
