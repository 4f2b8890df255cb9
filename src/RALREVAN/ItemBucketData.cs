#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
namespace RALREVAN {

  /// <summary>
  ///Generated class (DO NOT EDIT !!!)
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class ItemBucketData : pb::IMessage<ItemBucketData> {
    public const int NumOfEachIndexFieldNumber = 1;
    public const int KeysRemainingIndicesFieldNumber = 2;
    public const int ValuesRemainingIndicesFieldNumber = 3;
    public const int KeysTotalIndicesFieldNumber = 4;
    public const int ValuesTotalIndicesFieldNumber = 5;
    public const int ItemsFieldNumber = 6;
    public const int MaxHistoryBufferFieldNumber = 7;
    public const int HistoryQueueFieldNumber = 8;
    private static readonly pb::MessageParser<ItemBucketData> _parser = new pb::MessageParser<ItemBucketData>(() => new ItemBucketData());
    private readonly pbc::RepeatedField<int> numOfEachIndex_ = new pbc::RepeatedField<int>();
    private static readonly pb::FieldCodec<int> _repeated_numOfEachIndex_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> keysRemainingIndices_ = new pbc::RepeatedField<int>();
    private static readonly pb::FieldCodec<int> _repeated_keysRemainingIndices_codec
        = pb::FieldCodec.ForInt32(18);
    private readonly pbc::RepeatedField<int> valuesRemainingIndices_ = new pbc::RepeatedField<int>();
    private static readonly pb::FieldCodec<int> _repeated_valuesRemainingIndices_codec
        = pb::FieldCodec.ForInt32(26);
    private readonly pbc::RepeatedField<int> keysTotalIndices_ = new pbc::RepeatedField<int>();
    private static readonly pb::FieldCodec<int> _repeated_keysTotalIndices_codec
        = pb::FieldCodec.ForInt32(34);
    private readonly pbc::RepeatedField<int> valuesTotalIndices_ = new pbc::RepeatedField<int>();
    private static readonly pb::FieldCodec<int> _repeated_valuesTotalIndices_codec
        = pb::FieldCodec.ForInt32(42);
    private readonly pbc::RepeatedField<pb::ByteString> items_ = new pbc::RepeatedField<pb::ByteString>();
    private static readonly pb::FieldCodec<pb::ByteString> _repeated_items_codec
        = pb::FieldCodec.ForBytes(50);
    private int maxHistoryBuffer_;
    private readonly pbc::RepeatedField<int> historyQueue_ = new pbc::RepeatedField<int>();
    private static readonly pb::FieldCodec<int> _repeated_historyQueue_codec
        = pb::FieldCodec.ForInt32(66);

    public ItemBucketData() {
    }

    public ItemBucketData(ItemBucketData other) : this() {
      numOfEachIndex_ = other.numOfEachIndex_.Clone();
      keysRemainingIndices_ = other.keysRemainingIndices_.Clone();
      valuesRemainingIndices_ = other.valuesRemainingIndices_.Clone();
      keysTotalIndices_ = other.keysTotalIndices_.Clone();
      valuesTotalIndices_ = other.valuesTotalIndices_.Clone();
      items_ = other.items_.Clone();
      maxHistoryBuffer_ = other.maxHistoryBuffer_;
      historyQueue_ = other.historyQueue_.Clone();
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public static pb::MessageParser<ItemBucketData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::RALREVAN.ItemBucketReflection.Descriptor.MessageTypes[0]; }
    }

    public ItemBucketData Clone() {
      return new ItemBucketData(this);
    }

    public pbc::RepeatedField<int> NumOfEachIndex {
      get { return numOfEachIndex_; }
    }

    public pbc::RepeatedField<int> KeysRemainingIndices {
      get { return keysRemainingIndices_; }
    }

    public pbc::RepeatedField<int> ValuesRemainingIndices {
      get { return valuesRemainingIndices_; }
    }

    public pbc::RepeatedField<int> KeysTotalIndices {
      get { return keysTotalIndices_; }
    }

    public pbc::RepeatedField<int> ValuesTotalIndices {
      get { return valuesTotalIndices_; }
    }

    public pbc::RepeatedField<pb::ByteString> Items {
      get { return items_; }
    }

    public int MaxHistoryBuffer {
      get { return maxHistoryBuffer_; }
      set {
        maxHistoryBuffer_ = value;
      }
    }

    public pbc::RepeatedField<int> HistoryQueue {
      get { return historyQueue_; }
    }

    public override bool Equals(object other) {
      return Equals(other as ItemBucketData);
    }

    public bool Equals(ItemBucketData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!numOfEachIndex_.Equals(other.numOfEachIndex_)) return false;
      if(!keysRemainingIndices_.Equals(other.keysRemainingIndices_)) return false;
      if(!valuesRemainingIndices_.Equals(other.valuesRemainingIndices_)) return false;
      if(!keysTotalIndices_.Equals(other.keysTotalIndices_)) return false;
      if(!valuesTotalIndices_.Equals(other.valuesTotalIndices_)) return false;
      if(!items_.Equals(other.items_)) return false;
      if (MaxHistoryBuffer != other.MaxHistoryBuffer) return false;
      if(!historyQueue_.Equals(other.historyQueue_)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= numOfEachIndex_.GetHashCode();
      hash ^= keysRemainingIndices_.GetHashCode();
      hash ^= valuesRemainingIndices_.GetHashCode();
      hash ^= keysTotalIndices_.GetHashCode();
      hash ^= valuesTotalIndices_.GetHashCode();
      hash ^= items_.GetHashCode();
      if (MaxHistoryBuffer != 0) hash ^= MaxHistoryBuffer.GetHashCode();
      hash ^= historyQueue_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      numOfEachIndex_.WriteTo(output, _repeated_numOfEachIndex_codec);
      keysRemainingIndices_.WriteTo(output, _repeated_keysRemainingIndices_codec);
      valuesRemainingIndices_.WriteTo(output, _repeated_valuesRemainingIndices_codec);
      keysTotalIndices_.WriteTo(output, _repeated_keysTotalIndices_codec);
      valuesTotalIndices_.WriteTo(output, _repeated_valuesTotalIndices_codec);
      items_.WriteTo(output, _repeated_items_codec);
      if (MaxHistoryBuffer != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(MaxHistoryBuffer);
      }
      historyQueue_.WriteTo(output, _repeated_historyQueue_codec);
    }

    public int CalculateSize() {
      int size = 0;
      size += numOfEachIndex_.CalculateSize(_repeated_numOfEachIndex_codec);
      size += keysRemainingIndices_.CalculateSize(_repeated_keysRemainingIndices_codec);
      size += valuesRemainingIndices_.CalculateSize(_repeated_valuesRemainingIndices_codec);
      size += keysTotalIndices_.CalculateSize(_repeated_keysTotalIndices_codec);
      size += valuesTotalIndices_.CalculateSize(_repeated_valuesTotalIndices_codec);
      size += items_.CalculateSize(_repeated_items_codec);
      if (MaxHistoryBuffer != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MaxHistoryBuffer);
      }
      size += historyQueue_.CalculateSize(_repeated_historyQueue_codec);
      return size;
    }

    public void MergeFrom(ItemBucketData other) {
      if (other == null) {
        return;
      }
      numOfEachIndex_.Add(other.numOfEachIndex_);
      keysRemainingIndices_.Add(other.keysRemainingIndices_);
      valuesRemainingIndices_.Add(other.valuesRemainingIndices_);
      keysTotalIndices_.Add(other.keysTotalIndices_);
      valuesTotalIndices_.Add(other.valuesTotalIndices_);
      items_.Add(other.items_);
      if (other.MaxHistoryBuffer != 0) {
        MaxHistoryBuffer = other.MaxHistoryBuffer;
      }
      historyQueue_.Add(other.historyQueue_);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10:
          case 8: {
            numOfEachIndex_.AddEntriesFrom(input, _repeated_numOfEachIndex_codec);
            break;
          }
          case 18:
          case 16: {
            keysRemainingIndices_.AddEntriesFrom(input, _repeated_keysRemainingIndices_codec);
            break;
          }
          case 26:
          case 24: {
            valuesRemainingIndices_.AddEntriesFrom(input, _repeated_valuesRemainingIndices_codec);
            break;
          }
          case 34:
          case 32: {
            keysTotalIndices_.AddEntriesFrom(input, _repeated_keysTotalIndices_codec);
            break;
          }
          case 42:
          case 40: {
            valuesTotalIndices_.AddEntriesFrom(input, _repeated_valuesTotalIndices_codec);
            break;
          }
          case 50: {
            items_.AddEntriesFrom(input, _repeated_items_codec);
            break;
          }
          case 56: {
            MaxHistoryBuffer = input.ReadInt32();
            break;
          }
          case 66:
          case 64: {
            historyQueue_.AddEntriesFrom(input, _repeated_historyQueue_codec);
            break;
          }
        }
      }
    }

  }

}
#endregion

#endregion Designer generated code
