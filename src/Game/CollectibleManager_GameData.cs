/*
 * Holds collectible progress as four repeated fields, three of strings and one of 32-bit integers,
 * and moves it to and from the protobuf wire format. WriteTo and CalculateSize walk the lists in
 * field order through the same static codecs, so the computed size matches the bytes written. Both
 * MergeFrom overloads append to the lists rather than replace them. The copy constructor gives
 * each list its own clone, so a copy can change without touching its source.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed class CollectibleManager_GameData : pb::IMessage<CollectibleManager_GameData>, global::System.IEquatable<CollectibleManager_GameData>, pb::IDeepCloneable<CollectibleManager_GameData> {
  /// <summary>
  /// A tag is the field number shifted left three bits plus the wire type, so field 1 sent
  /// length-delimited gives 1&lt;&lt;3|2 = 10, the value handed to its codec and matched in
  /// MergeFrom.
  /// </summary>
  public const int KeyResourceCodeFieldNumber = 1;
  private readonly pbc::RepeatedField<string> keyResourceCode_ = new pbc::RepeatedField<string>();
  public pbc::RepeatedField<string> KeyResourceCode {
    get { return keyResourceCode_; }
  }

  public const int ValueNumSpentFieldNumber = 2;
  /// <summary>
  /// Nothing in this class keeps this list the same length as KeyResourceCode; the two lists are
  /// written, read and merged independently.
  /// </summary>
  private readonly pbc::RepeatedField<int> valueNumSpent_ = new pbc::RepeatedField<int>();
  public pbc::RepeatedField<int> ValueNumSpent {
    get { return valueNumSpent_; }
  }

  public const int CollectiblesTappedInMuseumFieldNumber = 3;
  private readonly pbc::RepeatedField<string> collectiblesTappedInMuseum_ = new pbc::RepeatedField<string>();
  public pbc::RepeatedField<string> CollectiblesTappedInMuseum {
    get { return collectiblesTappedInMuseum_; }
  }

  public const int CollectibleSetsCompletedFieldNumber = 4;
  private readonly pbc::RepeatedField<string> collectibleSetsCompleted_ = new pbc::RepeatedField<string>();
  public pbc::RepeatedField<string> CollectibleSetsCompleted {
    get { return collectibleSetsCompleted_; }
  }

  public override bool Equals(object other) {
    return Equals(other as CollectibleManager_GameData);
  }

  public bool Equals(CollectibleManager_GameData other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // RepeatedField.Equals compares element by element in order, so the same values in another
    // order, or with one extra duplicate, make the instances unequal.
    if(!keyResourceCode_.Equals(other.keyResourceCode_)) return false;
    if(!valueNumSpent_.Equals(other.valueNumSpent_)) return false;
    if(!collectiblesTappedInMuseum_.Equals(other.collectiblesTappedInMuseum_)) return false;
    if(!collectibleSetsCompleted_.Equals(other.collectibleSetsCompleted_)) return false;
    return true;
  }

  public override int GetHashCode() {
    // Each list hash is XORed in; lists that compare equal hash equal, which keeps this consistent
    // with Equals.
    int hash = 1;
    hash ^= keyResourceCode_.GetHashCode();
    hash ^= valueNumSpent_.GetHashCode();
    hash ^= collectiblesTappedInMuseum_.GetHashCode();
    hash ^= collectibleSetsCompleted_.GetHashCode();
    return hash;
  }

  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  public void WriteTo(pb::CodedOutputStream output) {
    // Empty lists write nothing, so a fresh instance serializes to zero bytes.
    keyResourceCode_.WriteTo(output, _repeated_keyResourceCode_codec);
    valueNumSpent_.WriteTo(output, _repeated_valueNumSpent_codec);
    collectiblesTappedInMuseum_.WriteTo(output, _repeated_collectiblesTappedInMuseum_codec);
    collectibleSetsCompleted_.WriteTo(output, _repeated_collectibleSetsCompleted_codec);
  }

  public int CalculateSize() {
    int size = 0;
    size += keyResourceCode_.CalculateSize(_repeated_keyResourceCode_codec);
    // The integer codec was built with tag 18, so the list is sized as packed: one tag, one
    // length, then the varints, so [1, 300] costs 1 + 1 + 1 + 2 = 5 bytes.
    size += valueNumSpent_.CalculateSize(_repeated_valueNumSpent_codec);
    size += collectiblesTappedInMuseum_.CalculateSize(_repeated_collectiblesTappedInMuseum_codec);
    size += collectibleSetsCompleted_.CalculateSize(_repeated_collectibleSetsCompleted_codec);
    return size;
  }

  public void MergeFrom(CollectibleManager_GameData other) {
    if (other == null) {
      return;
    }
    // Entries are appended, so merging the same data twice leaves every entry doubled.
    keyResourceCode_.Add(other.keyResourceCode_);
    valueNumSpent_.Add(other.valueNumSpent_);
    collectiblesTappedInMuseum_.Add(other.collectiblesTappedInMuseum_);
    collectibleSetsCompleted_.Add(other.collectibleSetsCompleted_);
  }

  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop; a field that appears more than
    // once in the stream keeps adding to its list.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unknown tags are skipped and not stored, so serializing again drops them.
          input.SkipLastField();
          break;
        case 10: {
          keyResourceCode_.AddEntriesFrom(input, _repeated_keyResourceCode_codec);
          break;
        }
        // Tag 18 is field 2 packed and tag 16 is field 2 as single varints; AddEntriesFrom accepts
        // either, so both encodings of the integer list are read.
        case 18:
        case 16: {
          valueNumSpent_.AddEntriesFrom(input, _repeated_valueNumSpent_codec);
          break;
        }
        case 26: {
          collectiblesTappedInMuseum_.AddEntriesFrom(input, _repeated_collectiblesTappedInMuseum_codec);
          break;
        }
        case 34: {
          collectibleSetsCompleted_.AddEntriesFrom(input, _repeated_collectibleSetsCompleted_codec);
          break;
        }
      }
    }
  }

  #region Static variables
  private static readonly pb::MessageParser<CollectibleManager_GameData> _parser = new pb::MessageParser<CollectibleManager_GameData>(() => new CollectibleManager_GameData());
  private static readonly pb::FieldCodec<string> _repeated_keyResourceCode_codec = pb::FieldCodec.ForString(10);
  private static readonly pb::FieldCodec<int> _repeated_valueNumSpent_codec = pb::FieldCodec.ForInt32(18);
  private static readonly pb::FieldCodec<string> _repeated_collectiblesTappedInMuseum_codec = pb::FieldCodec.ForString(26);
  private static readonly pb::FieldCodec<string> _repeated_collectibleSetsCompleted_codec = pb::FieldCodec.ForString(34);
  #endregion

  #region Constructors
  public CollectibleManager_GameData() {
  }

  /// <summary>
  /// Each list is cloned, so the copy and the source never share a list; strings are immutable, so
  /// sharing the string objects themselves is harmless.
  /// </summary>
  public CollectibleManager_GameData(CollectibleManager_GameData other) : this() {
    keyResourceCode_ = other.keyResourceCode_.Clone();
    valueNumSpent_ = other.valueNumSpent_.Clone();
    collectiblesTappedInMuseum_ = other.collectiblesTappedInMuseum_.Clone();
    collectibleSetsCompleted_ = other.collectibleSetsCompleted_.Clone();
  }

  public CollectibleManager_GameData Clone() {
    return new CollectibleManager_GameData(this);
  }
  #endregion

  #region Properties
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }
  
  public static pb::MessageParser<CollectibleManager_GameData> Parser { get { return _parser; } }

  public static pbr::MessageDescriptor Descriptor {
    // Resolves to the first message type in the file descriptor exposed by
    // CollectibleManagerReflection; ToString's JSON formatting reads fields through it.
    get { return global::Game.CollectibleManagerReflection.Descriptor.MessageTypes[0]; }
  }
  #endregion
}

#endregion

}

#endregion Designer generated code
