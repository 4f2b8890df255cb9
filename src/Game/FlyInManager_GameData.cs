/*
 * Describes and serializes a small state record of one flag, a list of landmark strings and one
 * integer in protobuf format. The static reflection class decodes an embedded descriptor once and
 * binds it to FlyInManager_GameData and its parser, and the message's Descriptor property reads
 * back from it. WriteTo, CalculateSize, GetHashCode and the instance MergeFrom handle the scalars
 * only when they differ from false or 0, so defaults take no bytes on the wire. The list is
 * written through its codec and appended to on merge.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public static class FlyInManagerReflection {
  #region Descriptor
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// Runs once, before the first use of the class; the property names must stay in the descriptor's
  /// field order, since each name is paired with a field by position.
  /// </summary>
  static FlyInManagerReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "ChdHYW1lL0ZseUluTWFuYWdlci5wcm90bxIER2FtZSJ5ChVGbHlJbk1hbmFn",
          "ZXJfR2FtZURhdGESGwoTZW5hYmxlZExhbmRtYXJrTGlzdBgBIAEoCBIaChJs",
          "YW5kbWFya3NGb2N1c2VkT24YAiADKAkSJwofbW9tZW50T2ZNb3N0UmVjZW50",
          "TGFuZG1hcmtGb2N1cxgDIAEoBWIGcHJvdG8z"));
    // The empty array means this descriptor depends on no other files.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::Game.FlyInManager_GameData), global::Game.FlyInManager_GameData.Parser, new[]{ "EnabledLandmarkList", "LandmarksFocusedOn", "MomentOfMostRecentLandmarkFocus" }, null, null, null)
        }));
  }
  #endregion
}

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed class FlyInManager_GameData : pb::IMessage<FlyInManager_GameData>, global::System.IEquatable<FlyInManager_GameData>, pb::IDeepCloneable<FlyInManager_GameData> {
  public const int EnabledLandmarkListFieldNumber = 1;
  private bool enabledLandmarkList_;
  public bool EnabledLandmarkList {
    get { return enabledLandmarkList_; }
    set {
      enabledLandmarkList_ = value;
    }
  }

  public const int LandmarksFocusedOnFieldNumber = 2;
  private readonly pbc::RepeatedField<string> landmarksFocusedOn_ = new pbc::RepeatedField<string>();
  public pbc::RepeatedField<string> LandmarksFocusedOn {
    get { return landmarksFocusedOn_; }
  }

  public const int MomentOfMostRecentLandmarkFocusFieldNumber = 3;
  private int momentOfMostRecentLandmarkFocus_;
  public int MomentOfMostRecentLandmarkFocus {
    get { return momentOfMostRecentLandmarkFocus_; }
    set {
      momentOfMostRecentLandmarkFocus_ = value;
    }
  }

  public override bool Equals(object other) {
    return Equals(other as FlyInManager_GameData);
  }

  public bool Equals(FlyInManager_GameData other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Scalars are compared by value and the list element by element in order.
    if (EnabledLandmarkList != other.EnabledLandmarkList) return false;
    if(!landmarksFocusedOn_.Equals(other.landmarksFocusedOn_)) return false;
    if (MomentOfMostRecentLandmarkFocus != other.MomentOfMostRecentLandmarkFocus) return false;
    return true;
  }

  public override int GetHashCode() {
    int hash = 1;
    // Defaults are left out of the hash, just as WriteTo leaves them off the wire.
    if (EnabledLandmarkList != false) hash ^= EnabledLandmarkList.GetHashCode();
    hash ^= landmarksFocusedOn_.GetHashCode();
    if (MomentOfMostRecentLandmarkFocus != 0) hash ^= MomentOfMostRecentLandmarkFocus.GetHashCode();
    return hash;
  }

  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  public void WriteTo(pb::CodedOutputStream output) {
    // Tag 8 is field 1 as a varint; the flag is written only when true, so false costs no bytes.
    if (EnabledLandmarkList != false) {
      output.WriteRawTag(8);
      output.WriteBool(EnabledLandmarkList);
    }
    landmarksFocusedOn_.WriteTo(output, _repeated_landmarksFocusedOn_codec);
    if (MomentOfMostRecentLandmarkFocus != 0) {
      // Tag 24 is field 3 as a varint (3<<3|0).
      output.WriteRawTag(24);
      output.WriteInt32(MomentOfMostRecentLandmarkFocus);
    }
  }

  public int CalculateSize() {
    int size = 0;
    if (EnabledLandmarkList != false) {
      // One tag byte plus one byte for the bool.
      size += 1 + 1;
    }
    size += landmarksFocusedOn_.CalculateSize(_repeated_landmarksFocusedOn_codec);
    if (MomentOfMostRecentLandmarkFocus != 0) {
      // ComputeInt32Size sign-extends negative values, so 300 gives 1 + 2 = 3 bytes while -1 gives
      // 1 + 10 = 11.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(MomentOfMostRecentLandmarkFocus);
    }
    return size;
  }

  public void MergeFrom(FlyInManager_GameData other) {
    if (other == null) {
      return;
    }
    // Scalars are taken from other only when they are non-default, so a merge can set the flag or
    // the moment but never reset either to false or 0.
    if (other.EnabledLandmarkList != false) {
      EnabledLandmarkList = other.EnabledLandmarkList;
    }
    landmarksFocusedOn_.Add(other.landmarksFocusedOn_);
    if (other.MomentOfMostRecentLandmarkFocus != 0) {
      MomentOfMostRecentLandmarkFocus = other.MomentOfMostRecentLandmarkFocus;
    }
  }

  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unknown fields are skipped and not kept.
          input.SkipLastField();
          break;
        case 8: {
          EnabledLandmarkList = input.ReadBool();
          break;
        }
        case 18: {
          landmarksFocusedOn_.AddEntriesFrom(input, _repeated_landmarksFocusedOn_codec);
          break;
        }
        case 24: {
          // A later occurrence of a scalar tag overwrites the earlier value, while list entries
          // accumulate.
          MomentOfMostRecentLandmarkFocus = input.ReadInt32();
          break;
        }
      }
    }
  }

  #region Static variables
  private static readonly pb::MessageParser<FlyInManager_GameData> _parser = new pb::MessageParser<FlyInManager_GameData>(() => new FlyInManager_GameData());
  /// <summary>
  /// Tag 18 is field 2 as length-delimited, and each string gets its own tag and length.
  /// </summary>
  private static readonly pb::FieldCodec<string> _repeated_landmarksFocusedOn_codec = pb::FieldCodec.ForString(18);
  #endregion

  #region Constructors
  public FlyInManager_GameData() {
  }

  /// <summary>
  /// Scalars are copied by value and the list is cloned, so the copy shares no mutable state with
  /// its source.
  /// </summary>
  public FlyInManager_GameData(FlyInManager_GameData other) : this() {
    enabledLandmarkList_ = other.enabledLandmarkList_;
    landmarksFocusedOn_ = other.landmarksFocusedOn_.Clone();
    momentOfMostRecentLandmarkFocus_ = other.momentOfMostRecentLandmarkFocus_;
  }

  public FlyInManager_GameData Clone() {
    return new FlyInManager_GameData(this);
  }
  #endregion

  #region Properties
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }
  
  public static pb::MessageParser<FlyInManager_GameData> Parser { get { return _parser; } }

  public static pbr::MessageDescriptor Descriptor {
    get { return global::Game.FlyInManagerReflection.Descriptor.MessageTypes[0]; }
  }
  #endregion
}

#endregion

}

#endregion Designer generated code
