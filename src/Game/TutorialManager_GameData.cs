/*
 * Holds tutorial progress as a protocol buffer message: a state number, a count of completed
 * modules, and two repeated lists of string keys and int values that are read and written
 * independently. The two scalars treat zero as unset, so they are skipped when writing and never
 * overwrite a value when merging. The lists are exposed only as live collections to change in
 * place, are copied on cloning, and are appended to rather than replaced by both MergeFrom
 * overloads. Nothing in the class checks that the two lists have the same length.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

  #region Messages

  /// <summary>
  ///Game data
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class TutorialManager_GameData : pb::IMessage<TutorialManager_GameData> {
    private static readonly pb::MessageParser<TutorialManager_GameData> _parser = new pb::MessageParser<TutorialManager_GameData>(() => new TutorialManager_GameData());
    public static pb::MessageParser<TutorialManager_GameData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return TutorialManagerReflection.Descriptor.MessageTypes[0]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Both lists are created once and are readonly, so the properties hand out these same
    /// instances and callers change them in place.
    /// </summary>
    private readonly pbc::RepeatedField<string> keysModuleToNumPreviousLogs_ = new pbc::RepeatedField<string>();
    private readonly pbc::RepeatedField<int> valuesModuleToNumPreviousLogs_ = new pbc::RepeatedField<int>();
    /// <summary>
    /// Each key is written as its own length-delimited record under tag 26 (field 3: 3 &lt;&lt; 3 |
    /// 2).
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_keysModuleToNumPreviousLogs_codec
        = pb::FieldCodec.ForString(26);
    /// <summary>
    /// Tag 34 (field 4: 4 &lt;&lt; 3 | 2) makes the int values be written packed, as one
    /// length-delimited block of varints.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_valuesModuleToNumPreviousLogs_codec
        = pb::FieldCodec.ForInt32(34);

    public TutorialManager_GameData() {
    }

    public TutorialManager_GameData(TutorialManager_GameData other) : this() {
      tutorialState_ = other.tutorialState_;
      numModulesCompleted_ = other.numModulesCompleted_;
      // The lists are cloned so the copy and the source do not share them; the scalar fields are
      // plain value copies.
      keysModuleToNumPreviousLogs_ = other.keysModuleToNumPreviousLogs_.Clone();
      valuesModuleToNumPreviousLogs_ = other.valuesModuleToNumPreviousLogs_.Clone();
    }

    public TutorialManager_GameData Clone() {
      return new TutorialManager_GameData(this);
    }

    /// <summary>Field number for the "TutorialState" field.</summary>
    public const int TutorialStateFieldNumber = 1;
    private int tutorialState_;
    public int TutorialState {
      get { return tutorialState_; }
      set {
        tutorialState_ = value;
      }
    }

    /// <summary>Field number for the "NumModulesCompleted" field.</summary>
    public const int NumModulesCompletedFieldNumber = 2;
    private int numModulesCompleted_;
    public int NumModulesCompleted {
      get { return numModulesCompleted_; }
      set {
        numModulesCompleted_ = value;
      }
    }

    /// <summary>Field number for the "KeysModuleToNumPreviousLogs" field.</summary>
    public const int KeysModuleToNumPreviousLogsFieldNumber = 3;
    public pbc::RepeatedField<string> KeysModuleToNumPreviousLogs {
      get { return keysModuleToNumPreviousLogs_; }
    }

    /// <summary>Field number for the "ValuesModuleToNumPreviousLogs" field.</summary>
    public const int ValuesModuleToNumPreviousLogsFieldNumber = 4;
    public pbc::RepeatedField<int> ValuesModuleToNumPreviousLogs {
      get { return valuesModuleToNumPreviousLogs_; }
    }

    public override bool Equals(object other) {
      return Equals(other as TutorialManager_GameData);
    }

    public bool Equals(TutorialManager_GameData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (TutorialState != other.TutorialState) return false;
      if (NumModulesCompleted != other.NumModulesCompleted) return false;
      // RepeatedField equality compares count and elements in order, so the same keys in another
      // order are not equal.
      if(!keysModuleToNumPreviousLogs_.Equals(other.keysModuleToNumPreviousLogs_)) return false;
      if(!valuesModuleToNumPreviousLogs_.Equals(other.valuesModuleToNumPreviousLogs_)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      if (TutorialState != 0) hash ^= TutorialState.GetHashCode();
      if (NumModulesCompleted != 0) hash ^= NumModulesCompleted.GetHashCode();
      hash ^= keysModuleToNumPreviousLogs_.GetHashCode();
      hash ^= valuesModuleToNumPreviousLogs_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      // Zero is the default and is not written, so a state of 0 and an unset state read back the
      // same; tag 8 is field 1 with the varint wire type.
      if (TutorialState != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(TutorialState);
      }
      if (NumModulesCompleted != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(NumModulesCompleted);
      }
      keysModuleToNumPreviousLogs_.WriteTo(output, _repeated_keysModuleToNumPreviousLogs_codec);
      valuesModuleToNumPreviousLogs_.WriteTo(output, _repeated_valuesModuleToNumPreviousLogs_codec);
    }

    public int CalculateSize() {
      int size = 0;
      if (TutorialState != 0) {
        // One tag byte plus the varint: a state of 1 adds 2 bytes, while a negative value adds 11
        // because a negative int32 takes a 10-byte varint.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(TutorialState);
      }
      if (NumModulesCompleted != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NumModulesCompleted);
      }
      size += keysModuleToNumPreviousLogs_.CalculateSize(_repeated_keysModuleToNumPreviousLogs_codec);
      size += valuesModuleToNumPreviousLogs_.CalculateSize(_repeated_valuesModuleToNumPreviousLogs_codec);
      return size;
    }

    public void MergeFrom(TutorialManager_GameData other) {
      if (other == null) {
        return;
      }
      // A zero in other cannot clear a non-zero state here.
      if (other.TutorialState != 0) {
        TutorialState = other.TutorialState;
      }
      if (other.NumModulesCompleted != 0) {
        NumModulesCompleted = other.NumModulesCompleted;
      }
      // Lists are appended, so merging the same message twice duplicates every key and value.
      keysModuleToNumPreviousLogs_.Add(other.keysModuleToNumPreviousLogs_);
      valuesModuleToNumPreviousLogs_.Add(other.valuesModuleToNumPreviousLogs_);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input; for the scalars a later occurrence overwrites an
      // earlier one.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 8: {
            TutorialState = input.ReadInt32();
            break;
          }
          case 16: {
            NumModulesCompleted = input.ReadInt32();
            break;
          }
          case 26: {
            // Each tag 26 record adds one key after any already in the list.
            keysModuleToNumPreviousLogs_.AddEntriesFrom(input, _repeated_keysModuleToNumPreviousLogs_codec);
            break;
          }
          case 34:
          // Values may arrive packed under tag 34 or one at a time as varints under tag 32 (4 << 3
          // | 0); AddEntriesFrom accepts both and appends.
          case 32: {
            valuesModuleToNumPreviousLogs_.AddEntriesFrom(input, _repeated_valuesModuleToNumPreviousLogs_codec);
            break;
          }
        }
      }
    }
  }

  #endregion
}

#endregion Designer generated code
