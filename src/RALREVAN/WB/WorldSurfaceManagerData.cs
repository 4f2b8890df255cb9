/*
 * Holds three lists of 32-bit integers as a protocol buffers message: fields 1 and 2 are named as
 * the keys and values of an index-to-surface-type mapping, and field 3 as empty indices. The
 * static Parser builds an empty instance and fills it through MergeFrom(CodedInputStream), while
 * WriteTo and CalculateSize emit and measure the same three lists with one codec each. The lists
 * are readonly and created with the object, so every member can use them without null checks.
 * Nothing here ties the lengths of the key and value lists together.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB {

  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class WorldSurfaceManagerData : pb::IMessage<WorldSurfaceManagerData> {
    /// <summary>
    /// Each parse starts from a fresh instance created by this factory, so parsed entries are
    /// appended to empty lists.
    /// </summary>
    private static readonly pb::MessageParser<WorldSurfaceManagerData> _parser = new pb::MessageParser<WorldSurfaceManagerData>(() => new WorldSurfaceManagerData());
    public static pb::MessageParser<WorldSurfaceManagerData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Returns the first message type registered in WorldSurfaceManagerReflection, so this
      // message's schema must stay first in that descriptor.
      get { return global::RALREVAN.WB.WorldSurfaceManagerReflection.Descriptor.MessageTypes[0]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public WorldSurfaceManagerData() {
    }

    /// <summary>
    /// Clones each list so the copy and the source can later change independently; the elements are
    /// ints, so nothing is shared.
    /// </summary>
    public WorldSurfaceManagerData(WorldSurfaceManagerData other) : this() {
      singleDimensionIndexToSurfaceTypeKeys_ = other.singleDimensionIndexToSurfaceTypeKeys_.Clone();
      singleDimensionIndexToSurfaceTypeValues_ = other.singleDimensionIndexToSurfaceTypeValues_.Clone();
      emptySingleDimensionIndices_ = other.emptySingleDimensionIndices_.Clone();
    }

    public WorldSurfaceManagerData Clone() {
      return new WorldSurfaceManagerData(this);
    }

    public const int SingleDimensionIndexToSurfaceTypeKeysFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 with wire type 2, (1 &lt;&lt; 3) | 2, so the keys are written packed as
    /// one length-delimited block.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_singleDimensionIndexToSurfaceTypeKeys_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> singleDimensionIndexToSurfaceTypeKeys_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> SingleDimensionIndexToSurfaceTypeKeys {
      get { return singleDimensionIndexToSurfaceTypeKeys_; }
    }

    public const int SingleDimensionIndexToSurfaceTypeValuesFieldNumber = 2;
    /// <summary>
    /// Tag 18 is (2 &lt;&lt; 3) | 2 for field 2, again packed; field 3 below uses 26 the same way.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_singleDimensionIndexToSurfaceTypeValues_codec
        = pb::FieldCodec.ForInt32(18);
    private readonly pbc::RepeatedField<int> singleDimensionIndexToSurfaceTypeValues_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> SingleDimensionIndexToSurfaceTypeValues {
      get { return singleDimensionIndexToSurfaceTypeValues_; }
    }

    public const int EmptySingleDimensionIndicesFieldNumber = 3;
    private static readonly pb::FieldCodec<int> _repeated_emptySingleDimensionIndices_codec
        = pb::FieldCodec.ForInt32(26);
    private readonly pbc::RepeatedField<int> emptySingleDimensionIndices_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> EmptySingleDimensionIndices {
      get { return emptySingleDimensionIndices_; }
    }

    public override bool Equals(object other) {
      return Equals(other as WorldSurfaceManagerData);
    }

    public bool Equals(WorldSurfaceManagerData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Lists compare element by element in order, so the same entries in another order make the
      // messages unequal.
      if(!singleDimensionIndexToSurfaceTypeKeys_.Equals(other.singleDimensionIndexToSurfaceTypeKeys_)) return false;
      if(!singleDimensionIndexToSurfaceTypeValues_.Equals(other.singleDimensionIndexToSurfaceTypeValues_)) return false;
      if(!emptySingleDimensionIndices_.Equals(other.emptySingleDimensionIndices_)) return false;
      return true;
    }

    public override int GetHashCode() {
      // XORs the list hashes onto 1, so equal messages hash alike, as Equals requires.
      int hash = 1;
      hash ^= singleDimensionIndexToSurfaceTypeKeys_.GetHashCode();
      hash ^= singleDimensionIndexToSurfaceTypeValues_.GetHashCode();
      hash ^= emptySingleDimensionIndices_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Fields are written in number order; an empty list writes nothing, so an empty message
    /// encodes to zero bytes.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      singleDimensionIndexToSurfaceTypeKeys_.WriteTo(output, _repeated_singleDimensionIndexToSurfaceTypeKeys_codec);
      singleDimensionIndexToSurfaceTypeValues_.WriteTo(output, _repeated_singleDimensionIndexToSurfaceTypeValues_codec);
      emptySingleDimensionIndices_.WriteTo(output, _repeated_emptySingleDimensionIndices_codec);
    }

    public int CalculateSize() {
      int size = 0;
      size += singleDimensionIndexToSurfaceTypeKeys_.CalculateSize(_repeated_singleDimensionIndexToSurfaceTypeKeys_codec);
      size += singleDimensionIndexToSurfaceTypeValues_.CalculateSize(_repeated_singleDimensionIndexToSurfaceTypeValues_codec);
      size += emptySingleDimensionIndices_.CalculateSize(_repeated_emptySingleDimensionIndices_codec);
      return size;
    }

    /// <summary>
    /// Appends the other message's entries after the existing ones rather than replacing them; a
    /// null argument leaves this message unchanged.
    /// </summary>
    public void MergeFrom(WorldSurfaceManagerData other) {
      if (other == null) {
        return;
      }
      singleDimensionIndexToSurfaceTypeKeys_.Add(other.singleDimensionIndexToSurfaceTypeKeys_);
      singleDimensionIndexToSurfaceTypeValues_.Add(other.singleDimensionIndexToSurfaceTypeValues_);
      emptySingleDimensionIndices_.Add(other.emptySingleDimensionIndices_);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          // Tags of unknown fields are skipped, so input carrying extra fields still parses.
          default:
            input.SkipLastField();
            break;
          // Both the packed tag 10 and the unpacked tag 8, (1 << 3) | 0, are accepted for field 1,
          // and AddEntriesFrom reads either form; the same pairing holds for 18/16 and 26/24.
          case 10:
          case 8: {
            singleDimensionIndexToSurfaceTypeKeys_.AddEntriesFrom(input, _repeated_singleDimensionIndexToSurfaceTypeKeys_codec);
            break;
          }
          case 18:
          case 16: {
            singleDimensionIndexToSurfaceTypeValues_.AddEntriesFrom(input, _repeated_singleDimensionIndexToSurfaceTypeValues_codec);
            break;
          }
          case 26:
          case 24: {
            emptySingleDimensionIndices_.AddEntriesFrom(input, _repeated_emptySingleDimensionIndices_codec);
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
