/*
 * Holds one building's game data as a protocol buffer message: an opaque byte payload and a
 * nullable guest occupancy count. Values come in through the properties, the copy constructor or
 * either MergeFrom overload. They go out through WriteTo, and CalculateSize predicts how many
 * bytes WriteTo will produce. GuestOccupancy keeps null apart from zero on the wire, but an empty
 * BaseData counts as absent and is never written.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

  #region Messages

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class BuildingObject_GameData : pb::IMessage<BuildingObject_GameData> {
    private static readonly pb::MessageParser<BuildingObject_GameData> _parser = new pb::MessageParser<BuildingObject_GameData>(() => new BuildingObject_GameData());
    public static pb::MessageParser<BuildingObject_GameData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return WorldObjectReflection.Descriptor.MessageTypes[0]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Reads and writes GuestOccupancy as a wrapped int under tag 18, which is field 2 with the
    /// length-delimited wire type (2 &lt;&lt; 3 | 2), so a stored zero is still sent while null
    /// sends nothing.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_guestOccupancy_codec = pb::FieldCodec.ForStructWrapper<int>(18);
    private int? guestOccupancy_;

    public BuildingObject_GameData() {
    }

    public BuildingObject_GameData(BuildingObject_GameData other) : this() {
      baseData_ = other.baseData_;
      GuestOccupancy = other.GuestOccupancy;
    }

    public BuildingObject_GameData Clone() {
      return new BuildingObject_GameData(this);
    }

    /// <summary>Field number for the "BaseData" field.</summary>
    public const int BaseDataFieldNumber = 1;
    private pb::ByteString baseData_ = pb::ByteString.Empty;
    public pb::ByteString BaseData {
      get { return baseData_; }
      set {
        // Null is rejected with an exception, so BaseData is never null and an unset payload is
        // ByteString.Empty.
        baseData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "GuestOccupancy" field.</summary>
    public const int GuestOccupancyFieldNumber = 2;
    public int? GuestOccupancy {
      get { return guestOccupancy_; }
      set {
        guestOccupancy_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as BuildingObject_GameData);
    }

    public bool Equals(BuildingObject_GameData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (BaseData != other.BaseData) return false;
      if (GuestOccupancy != other.GuestOccupancy) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      if (BaseData.Length != 0) hash ^= BaseData.GetHashCode();
      if (guestOccupancy_ != null) hash ^= GuestOccupancy.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      if (BaseData.Length != 0) {
        // Tag 10 is field 1 with the length-delimited wire type (1 << 3 | 2), followed by the
        // length prefix and the bytes.
        output.WriteRawTag(10);
        output.WriteBytes(BaseData);
      }
      if (guestOccupancy_ != null) {
        _single_guestOccupancy_codec.WriteTagAndValue(output, GuestOccupancy);
      }
    }

    public int CalculateSize() {
      int size = 0;
      if (BaseData.Length != 0) {
        // One tag byte plus the length prefix and payload: a 3-byte payload gives 1 + 1 + 3 = 5.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(BaseData);
      }
      if (guestOccupancy_ != null) {
        size += _single_guestOccupancy_codec.CalculateSizeWithTag(GuestOccupancy);
      }
      return size;
    }

    public void MergeFrom(BuildingObject_GameData other) {
      if (other == null) {
        return;
      }
      if (other.BaseData.Length != 0) {
        BaseData = other.BaseData;
      }
      if (other.guestOccupancy_ != null) {
        // A zero from other replaces only a null here: with this at 5 and other at 0 the value
        // stays 5, while with this null it becomes 0.
        if (guestOccupancy_ == null || other.GuestOccupancy != 0) {
          GuestOccupancy = other.GuestOccupancy;
        }
      }
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop; a later BaseData record
      // overwrites an earlier one.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unknown fields are skipped and dropped, so they do not survive a read and write
            // through this class.
            input.SkipLastField();
            break;
          case 10: {
            BaseData = input.ReadBytes();
            break;
          }
          case 18: {
            int? value = _single_guestOccupancy_codec.Read(input);
            // Same rule as the message merge: a decoded zero does not replace an occupancy that is
            // already set.
            if (guestOccupancy_ == null || value != 0) {
              GuestOccupancy = value;
            }
            break;
          }
        }
      }
    }
  }

  #endregion
}

#endregion Designer generated code
