#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

  #if !wp8
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  #endif
  public sealed class ResourceOrderGenerationManager_GameData : pb::IMessage<ResourceOrderGenerationManager_GameData> {
    /// <summary>Field number for the "OBSOLETE0" field.</summary>
    public const int OBSOLETE0FieldNumber = 1;
    private int oBSOLETE0_;

    /// <summary>Field number for the "MaxHouseTypeRating" field.</summary>
    public const int MaxHouseTypeRatingFieldNumber = 2;
    private int maxHouseTypeRating_;

    /// <summary>Field number for the "KeysHouseIDToMaxLevel" field.</summary>
    public const int KeysHouseIDToMaxLevelFieldNumber = 3;
    private static readonly pb::FieldCodec<string> _repeated_keysHouseIDToMaxLevel_codec
        = pb::FieldCodec.ForString(26);
    private readonly pbc::RepeatedField<string> keysHouseIDToMaxLevel_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "ValuesHouseIDToMaxLevel" field.</summary>
    public const int ValuesHouseIDToMaxLevelFieldNumber = 4;
    private static readonly pb::FieldCodec<int> _repeated_valuesHouseIDToMaxLevel_codec
        = pb::FieldCodec.ForInt32(34);
    private readonly pbc::RepeatedField<int> valuesHouseIDToMaxLevel_ = new pbc::RepeatedField<int>();

    private static readonly pb::MessageParser<ResourceOrderGenerationManager_GameData> _parser = new pb::MessageParser<ResourceOrderGenerationManager_GameData>(() => new ResourceOrderGenerationManager_GameData());
    public static pb::MessageParser<ResourceOrderGenerationManager_GameData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::Game.ResourceOrderGenerationManagerReflection.Descriptor.MessageTypes[0]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public ResourceOrderGenerationManager_GameData() {
    }

    public ResourceOrderGenerationManager_GameData(ResourceOrderGenerationManager_GameData other) : this() {
      oBSOLETE0_ = other.oBSOLETE0_;
      maxHouseTypeRating_ = other.maxHouseTypeRating_;
      keysHouseIDToMaxLevel_ = other.keysHouseIDToMaxLevel_.Clone();
      valuesHouseIDToMaxLevel_ = other.valuesHouseIDToMaxLevel_.Clone();
    }

    public ResourceOrderGenerationManager_GameData Clone() {
      return new ResourceOrderGenerationManager_GameData(this);
    }

    public int OBSOLETE0 {
      get { return oBSOLETE0_; }
      set {
        oBSOLETE0_ = value;
      }
    }

    public int MaxHouseTypeRating {
      get { return maxHouseTypeRating_; }
      set {
        maxHouseTypeRating_ = value;
      }
    }

    public pbc::RepeatedField<string> KeysHouseIDToMaxLevel {
      get { return keysHouseIDToMaxLevel_; }
    }

    public pbc::RepeatedField<int> ValuesHouseIDToMaxLevel {
      get { return valuesHouseIDToMaxLevel_; }
    }

    public override bool Equals(object other) {
      return Equals(other as ResourceOrderGenerationManager_GameData);
    }

    public bool Equals(ResourceOrderGenerationManager_GameData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (OBSOLETE0 != other.OBSOLETE0) return false;
      if (MaxHouseTypeRating != other.MaxHouseTypeRating) return false;
      if(!keysHouseIDToMaxLevel_.Equals(other.keysHouseIDToMaxLevel_)) return false;
      if(!valuesHouseIDToMaxLevel_.Equals(other.valuesHouseIDToMaxLevel_)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      if (OBSOLETE0 != 0) hash ^= OBSOLETE0.GetHashCode();
      if (MaxHouseTypeRating != 0) hash ^= MaxHouseTypeRating.GetHashCode();
      hash ^= keysHouseIDToMaxLevel_.GetHashCode();
      hash ^= valuesHouseIDToMaxLevel_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      if (OBSOLETE0 != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(OBSOLETE0);
      }
      if (MaxHouseTypeRating != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(MaxHouseTypeRating);
      }
      keysHouseIDToMaxLevel_.WriteTo(output, _repeated_keysHouseIDToMaxLevel_codec);
      valuesHouseIDToMaxLevel_.WriteTo(output, _repeated_valuesHouseIDToMaxLevel_codec);
    }

    public int CalculateSize() {
      int size = 0;
      if (OBSOLETE0 != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(OBSOLETE0);
      }
      if (MaxHouseTypeRating != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MaxHouseTypeRating);
      }
      size += keysHouseIDToMaxLevel_.CalculateSize(_repeated_keysHouseIDToMaxLevel_codec);
      size += valuesHouseIDToMaxLevel_.CalculateSize(_repeated_valuesHouseIDToMaxLevel_codec);
      return size;
    }

    public void MergeFrom(ResourceOrderGenerationManager_GameData other) {
      if (other == null) {
        return;
      }
      if (other.OBSOLETE0 != 0) {
        OBSOLETE0 = other.OBSOLETE0;
      }
      if (other.MaxHouseTypeRating != 0) {
        MaxHouseTypeRating = other.MaxHouseTypeRating;
      }
      keysHouseIDToMaxLevel_.Add(other.keysHouseIDToMaxLevel_);
      valuesHouseIDToMaxLevel_.Add(other.valuesHouseIDToMaxLevel_);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 8: {
            OBSOLETE0 = input.ReadInt32();
            break;
          }
          case 16: {
            MaxHouseTypeRating = input.ReadInt32();
            break;
          }
          case 26: {
            keysHouseIDToMaxLevel_.AddEntriesFrom(input, _repeated_keysHouseIDToMaxLevel_codec);
            break;
          }
          case 34:
          case 32: {
            valuesHouseIDToMaxLevel_.AddEntriesFrom(input, _repeated_valuesHouseIDToMaxLevel_codec);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
