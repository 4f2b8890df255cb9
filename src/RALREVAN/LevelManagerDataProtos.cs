#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class LevelManagerReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static LevelManagerReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChdCYXNlL0xldmVsTWFuYWdlci5wcm90bxIDTVRMIr8BChBMZXZlbE1hbmFn",
            "ZXJEYXRhEiMKG1Jlc291cmNlQ29kZXNfdG9fTGV2ZWxfS2V5cxgBIAMoCRIl",
            "Ch1SZXNvdXJjZUNvZGVzX3RvX0xldmVsX1ZhbHVlcxgCIAMoBRIwCihSZXNv",
            "dXJjZUNvZGVzX3RvX1JhdGlvVG9OZXh0TGV2ZWxfVmFsdWVzGAMgAygCEi0K",
            "JVJlc291cmNlQ29kZXNfdG9fWFBUb05leHRMZXZlbF9WYWx1ZXMYBCADKANi",
            "BnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.LevelManagerData), global::RALREVAN.LevelManagerData.Parser, new[]{ "ResourceCodesToLevelKeys", "ResourceCodesToLevelValues", "ResourceCodesToRatioToNextLevelValues", "ResourceCodesToXPToNextLevelValues" }, null, null, null)
          }));
    }
    #endregion

  }

  #region Messages
  /// <summary>
  ///Generated class (DO NOT EDIT !!!)
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class LevelManagerData : pb::IMessage<LevelManagerData> {
    public const int ResourceCodesToLevelKeysFieldNumber = 1;
    public const int ResourceCodesToLevelValuesFieldNumber = 2;
    public const int ResourceCodesToRatioToNextLevelValuesFieldNumber = 3;
    public const int ResourceCodesToXPToNextLevelValuesFieldNumber = 4;
    private static readonly pb::MessageParser<LevelManagerData> _parser = new pb::MessageParser<LevelManagerData>(() => new LevelManagerData());
    private readonly pbc::RepeatedField<string> resourceCodesToLevelKeys_ = new pbc::RepeatedField<string>();
    private static readonly pb::FieldCodec<string> _repeated_resourceCodesToLevelKeys_codec
        = pb::FieldCodec.ForString(10);
    private readonly pbc::RepeatedField<int> resourceCodesToLevelValues_ = new pbc::RepeatedField<int>();
    private static readonly pb::FieldCodec<int> _repeated_resourceCodesToLevelValues_codec
        = pb::FieldCodec.ForInt32(18);
    private readonly pbc::RepeatedField<float> resourceCodesToRatioToNextLevelValues_ = new pbc::RepeatedField<float>();
    private static readonly pb::FieldCodec<float> _repeated_resourceCodesToRatioToNextLevelValues_codec
        = pb::FieldCodec.ForFloat(26);
    private readonly pbc::RepeatedField<long> resourceCodesToXPToNextLevelValues_ = new pbc::RepeatedField<long>();
    private static readonly pb::FieldCodec<long> _repeated_resourceCodesToXPToNextLevelValues_codec
        = pb::FieldCodec.ForInt64(34);

    public LevelManagerData() {
    }

    public LevelManagerData(LevelManagerData other) : this() {
      resourceCodesToLevelKeys_ = other.resourceCodesToLevelKeys_.Clone();
      resourceCodesToLevelValues_ = other.resourceCodesToLevelValues_.Clone();
      resourceCodesToRatioToNextLevelValues_ = other.resourceCodesToRatioToNextLevelValues_.Clone();
      resourceCodesToXPToNextLevelValues_ = other.resourceCodesToXPToNextLevelValues_.Clone();
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public static pb::MessageParser<LevelManagerData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::RALREVAN.LevelManagerReflection.Descriptor.MessageTypes[0]; }
    }

    public LevelManagerData Clone() {
      return new LevelManagerData(this);
    }

    public pbc::RepeatedField<string> ResourceCodesToLevelKeys {
      get { return resourceCodesToLevelKeys_; }
    }

    public pbc::RepeatedField<int> ResourceCodesToLevelValues {
      get { return resourceCodesToLevelValues_; }
    }

    public pbc::RepeatedField<float> ResourceCodesToRatioToNextLevelValues {
      get { return resourceCodesToRatioToNextLevelValues_; }
    }

    public pbc::RepeatedField<long> ResourceCodesToXPToNextLevelValues {
      get { return resourceCodesToXPToNextLevelValues_; }
    }

    public override bool Equals(object other) {
      return Equals(other as LevelManagerData);
    }

    public bool Equals(LevelManagerData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!resourceCodesToLevelKeys_.Equals(other.resourceCodesToLevelKeys_)) return false;
      if(!resourceCodesToLevelValues_.Equals(other.resourceCodesToLevelValues_)) return false;
      if(!resourceCodesToRatioToNextLevelValues_.Equals(other.resourceCodesToRatioToNextLevelValues_)) return false;
      if(!resourceCodesToXPToNextLevelValues_.Equals(other.resourceCodesToXPToNextLevelValues_)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= resourceCodesToLevelKeys_.GetHashCode();
      hash ^= resourceCodesToLevelValues_.GetHashCode();
      hash ^= resourceCodesToRatioToNextLevelValues_.GetHashCode();
      hash ^= resourceCodesToXPToNextLevelValues_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      resourceCodesToLevelKeys_.WriteTo(output, _repeated_resourceCodesToLevelKeys_codec);
      resourceCodesToLevelValues_.WriteTo(output, _repeated_resourceCodesToLevelValues_codec);
      resourceCodesToRatioToNextLevelValues_.WriteTo(output, _repeated_resourceCodesToRatioToNextLevelValues_codec);
      resourceCodesToXPToNextLevelValues_.WriteTo(output, _repeated_resourceCodesToXPToNextLevelValues_codec);
    }

    public int CalculateSize() {
      int size = 0;
      size += resourceCodesToLevelKeys_.CalculateSize(_repeated_resourceCodesToLevelKeys_codec);
      size += resourceCodesToLevelValues_.CalculateSize(_repeated_resourceCodesToLevelValues_codec);
      size += resourceCodesToRatioToNextLevelValues_.CalculateSize(_repeated_resourceCodesToRatioToNextLevelValues_codec);
      size += resourceCodesToXPToNextLevelValues_.CalculateSize(_repeated_resourceCodesToXPToNextLevelValues_codec);
      return size;
    }

    public void MergeFrom(LevelManagerData other) {
      if (other == null) {
        return;
      }
      resourceCodesToLevelKeys_.Add(other.resourceCodesToLevelKeys_);
      resourceCodesToLevelValues_.Add(other.resourceCodesToLevelValues_);
      resourceCodesToRatioToNextLevelValues_.Add(other.resourceCodesToRatioToNextLevelValues_);
      resourceCodesToXPToNextLevelValues_.Add(other.resourceCodesToXPToNextLevelValues_);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            resourceCodesToLevelKeys_.AddEntriesFrom(input, _repeated_resourceCodesToLevelKeys_codec);
            break;
          }
          case 18:
          case 16: {
            resourceCodesToLevelValues_.AddEntriesFrom(input, _repeated_resourceCodesToLevelValues_codec);
            break;
          }
          case 26:
          case 29: {
            resourceCodesToRatioToNextLevelValues_.AddEntriesFrom(input, _repeated_resourceCodesToRatioToNextLevelValues_codec);
            break;
          }
          case 34:
          case 32: {
            resourceCodesToXPToNextLevelValues_.AddEntriesFrom(input, _repeated_resourceCodesToXPToNextLevelValues_codec);
            break;
          }
        }
      }
    }

  }
  #endregion

}

#endregion Designer generated code
