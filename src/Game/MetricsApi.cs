/*
 * Defines four protocol buffer message classes for game metrics, each storing what is logically a
 * map as two parallel repeated lists: a keys list and a values list matched by index.
 * CurrencyMetricsData maps string codes to SamplingTypeToValueData (int sampling types paired with
 * long values) and to AverageOverTimeData. ResourcesMetricsData maps int reward types to
 * ResourceCodeToValueData (string codes paired with long values). Each class is written through
 * WriteTo and CalculateSize, read through its static Parser and MergeFrom(CodedInputStream), and
 * copied through Clone. Only callers keep the index pairing: no method here checks that a keys
 * list and its values list have the same length.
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
  /// Holds two string-keyed maps as parallel lists. Fields 1 and 2 pair a code with its
  /// SamplingTypeToValueData, and fields 3 and 4 pair a code with its AverageOverTimeData. The
  /// attribute makes debuggers step over this class's members.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class CurrencyMetricsData : pb::IMessage<CurrencyMetricsData> {
    /// <summary>
    /// Shared parser whose factory lambda builds a fresh empty instance for each parse, which
    /// MergeFrom(CodedInputStream) then fills from the input.
    /// </summary>
    private static readonly pb::MessageParser<CurrencyMetricsData> _parser = new pb::MessageParser<CurrencyMetricsData>(() => new CurrencyMetricsData());
    public static pb::MessageParser<CurrencyMetricsData> Parser { get { return _parser; } }

    /// <summary>
    /// Finds the reflection descriptor by position 4 in the file descriptor's message list, so that
    /// position must match this message's place in the schema order; the positions 5, 6 and 7 below
    /// follow the same rule.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Game.MetricsReflection.Descriptor.MessageTypes[4]; }
    }

    /// <summary>
    /// Explicit interface member, so code that reaches the message through IMessage gets the same
    /// static descriptor.
    /// </summary>
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public CurrencyMetricsData() {
    }

    /// <summary>
    /// Copy constructor behind Clone. RepeatedField.Clone copies each list and also clones each
    /// element of message-typed lists, so editing the copy leaves the source unchanged.
    /// </summary>
    public CurrencyMetricsData(CurrencyMetricsData other) : this() {
      keysResourceCodesToDataSamplingAmounts_ = other.keysResourceCodesToDataSamplingAmounts_.Clone();
      valuesResourceCodesToDataSamplingAmounts_ = other.valuesResourceCodesToDataSamplingAmounts_.Clone();
      keysResourceCodesToAveragingInfo_ = other.keysResourceCodesToAveragingInfo_.Clone();
      valuesResourceCodesToAveragingInfo_ = other.valuesResourceCodesToAveragingInfo_.Clone();
    }

    public CurrencyMetricsData Clone() {
      return new CurrencyMetricsData(this);
    }

    /// <summary>Field number for the "keysResourceCodesToDataSamplingAmounts" field.</summary>
    public const int KeysResourceCodesToDataSamplingAmountsFieldNumber = 1;
    /// <summary>
    /// Tag 10 is the field number shifted left three bits with wire type 2 (length-delimited): (1
    /// &lt;&lt; 3) | 2 = 10. Strings are always length-delimited, so each entry gets its own tag.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_keysResourceCodesToDataSamplingAmounts_codec
        = pb::FieldCodec.ForString(10);
    /// <summary>
    /// Readonly and created inline, so the property never returns null; callers change the list in
    /// place rather than replacing it. Entry i here is the key for entry i of
    /// ValuesResourceCodesToDataSamplingAmounts.
    /// </summary>
    private readonly pbc::RepeatedField<string> keysResourceCodesToDataSamplingAmounts_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> KeysResourceCodesToDataSamplingAmounts {
      get { return keysResourceCodesToDataSamplingAmounts_; }
    }

    /// <summary>Field number for the "valuesResourceCodesToDataSamplingAmounts" field.</summary>
    public const int ValuesResourceCodesToDataSamplingAmountsFieldNumber = 2;
    /// <summary>
    /// Tag 18 = (2 &lt;&lt; 3) | 2; each SamplingTypeToValueData is written as a nested
    /// length-prefixed message and read back with that type's parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Game.SamplingTypeToValueData> _repeated_valuesResourceCodesToDataSamplingAmounts_codec
        = pb::FieldCodec.ForMessage(18, global::Game.SamplingTypeToValueData.Parser);
    private readonly pbc::RepeatedField<global::Game.SamplingTypeToValueData> valuesResourceCodesToDataSamplingAmounts_ = new pbc::RepeatedField<global::Game.SamplingTypeToValueData>();
    public pbc::RepeatedField<global::Game.SamplingTypeToValueData> ValuesResourceCodesToDataSamplingAmounts {
      get { return valuesResourceCodesToDataSamplingAmounts_; }
    }

    /// <summary>Field number for the "keysResourceCodesToAveragingInfo" field.</summary>
    public const int KeysResourceCodesToAveragingInfoFieldNumber = 3;
    /// <summary>
    /// Tag 26 = (3 &lt;&lt; 3) | 2 for field 3.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_keysResourceCodesToAveragingInfo_codec
        = pb::FieldCodec.ForString(26);
    /// <summary>
    /// Keys paired by index with ValuesResourceCodesToAveragingInfo. This list is separate from the
    /// sampling keys, so one code may appear in both key lists.
    /// </summary>
    private readonly pbc::RepeatedField<string> keysResourceCodesToAveragingInfo_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> KeysResourceCodesToAveragingInfo {
      get { return keysResourceCodesToAveragingInfo_; }
    }

    /// <summary>Field number for the "valuesResourceCodesToAveragingInfo" field.</summary>
    public const int ValuesResourceCodesToAveragingInfoFieldNumber = 4;
    /// <summary>
    /// Tag 34 = (4 &lt;&lt; 3) | 2; elements decode through AverageOverTimeData.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Game.AverageOverTimeData> _repeated_valuesResourceCodesToAveragingInfo_codec
        = pb::FieldCodec.ForMessage(34, global::Game.AverageOverTimeData.Parser);
    private readonly pbc::RepeatedField<global::Game.AverageOverTimeData> valuesResourceCodesToAveragingInfo_ = new pbc::RepeatedField<global::Game.AverageOverTimeData>();
    public pbc::RepeatedField<global::Game.AverageOverTimeData> ValuesResourceCodesToAveragingInfo {
      get { return valuesResourceCodesToAveragingInfo_; }
    }

    /// <summary>
    /// The as cast turns any argument of another type into null, which the typed overload reports
    /// as unequal.
    /// </summary>
    public override bool Equals(object other) {
      return Equals(other as CurrencyMetricsData);
    }

    /// <summary>
    /// Two messages are equal when all four lists match element by element in order. For example,
    /// keys ["x","y"] and ["y","x"] compare unequal even if the value lists are permuted to match.
    /// </summary>
    public bool Equals(CurrencyMetricsData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!keysResourceCodesToDataSamplingAmounts_.Equals(other.keysResourceCodesToDataSamplingAmounts_)) return false;
      if(!valuesResourceCodesToDataSamplingAmounts_.Equals(other.valuesResourceCodesToDataSamplingAmounts_)) return false;
      if(!keysResourceCodesToAveragingInfo_.Equals(other.keysResourceCodesToAveragingInfo_)) return false;
      if(!valuesResourceCodesToAveragingInfo_.Equals(other.valuesResourceCodesToAveragingInfo_)) return false;
      return true;
    }

    /// <summary>
    /// Starts at 1 and XORs each list's hash, so messages that are Equals always produce the same
    /// hash.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      hash ^= keysResourceCodesToDataSamplingAmounts_.GetHashCode();
      hash ^= valuesResourceCodesToDataSamplingAmounts_.GetHashCode();
      hash ^= keysResourceCodesToAveragingInfo_.GetHashCode();
      hash ^= valuesResourceCodesToAveragingInfo_.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Renders the message as JSON for logs and debugging.
    /// </summary>
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes fields in ascending field-number order. Empty lists write nothing, so a message with
    /// all lists empty encodes as zero bytes.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      keysResourceCodesToDataSamplingAmounts_.WriteTo(output, _repeated_keysResourceCodesToDataSamplingAmounts_codec);
      valuesResourceCodesToDataSamplingAmounts_.WriteTo(output, _repeated_valuesResourceCodesToDataSamplingAmounts_codec);
      keysResourceCodesToAveragingInfo_.WriteTo(output, _repeated_keysResourceCodesToAveragingInfo_codec);
      valuesResourceCodesToAveragingInfo_.WriteTo(output, _repeated_valuesResourceCodesToAveragingInfo_codec);
    }

    /// <summary>
    /// Sum of the four lists' encoded sizes, each including its tags and length prefixes. It must
    /// match the byte count WriteTo produces, because the library sizes output buffers from it.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      size += keysResourceCodesToDataSamplingAmounts_.CalculateSize(_repeated_keysResourceCodesToDataSamplingAmounts_codec);
      size += valuesResourceCodesToDataSamplingAmounts_.CalculateSize(_repeated_valuesResourceCodesToDataSamplingAmounts_codec);
      size += keysResourceCodesToAveragingInfo_.CalculateSize(_repeated_keysResourceCodesToAveragingInfo_codec);
      size += valuesResourceCodesToAveragingInfo_.CalculateSize(_repeated_valuesResourceCodesToAveragingInfo_codec);
      return size;
    }

    /// <summary>
    /// Appends rather than replaces: keys ["a"] merged with keys ["b"] gives ["a","b"], and the
    /// value lists grow the same way. The pairing therefore holds only if both inputs were already
    /// aligned. A null argument leaves this message unchanged.
    /// </summary>
    public void MergeFrom(CurrencyMetricsData other) {
      if (other == null) {
        return;
      }
      keysResourceCodesToDataSamplingAmounts_.Add(other.keysResourceCodesToDataSamplingAmounts_);
      valuesResourceCodesToDataSamplingAmounts_.Add(other.valuesResourceCodesToDataSamplingAmounts_);
      keysResourceCodesToAveragingInfo_.Add(other.keysResourceCodesToAveragingInfo_);
      valuesResourceCodesToAveragingInfo_.Add(other.valuesResourceCodesToAveragingInfo_);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of the input and appends each entry to its
    /// list. A field that repeats in the stream adds more entries instead of overwriting earlier
    /// ones.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unrecognised tags are skipped and not kept, including known field numbers that
            // arrive with an unexpected wire type. Writing this message out again drops them.
            input.SkipLastField();
            break;
          case 10: {
            // Each string entry carries its own tag, so a list of three codes arrives as three
            // tag-10 records, each one passing through this case.
            keysResourceCodesToDataSamplingAmounts_.AddEntriesFrom(input, _repeated_keysResourceCodesToDataSamplingAmounts_codec);
            break;
          }
          case 18: {
            valuesResourceCodesToDataSamplingAmounts_.AddEntriesFrom(input, _repeated_valuesResourceCodesToDataSamplingAmounts_codec);
            break;
          }
          case 26: {
            keysResourceCodesToAveragingInfo_.AddEntriesFrom(input, _repeated_keysResourceCodesToAveragingInfo_codec);
            break;
          }
          case 34: {
            valuesResourceCodesToAveragingInfo_.AddEntriesFrom(input, _repeated_valuesResourceCodesToAveragingInfo_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Pairs int sampling types with long values by index: DataSamplingTypes[i] goes with Values[i].
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class SamplingTypeToValueData : pb::IMessage<SamplingTypeToValueData> {
    private static readonly pb::MessageParser<SamplingTypeToValueData> _parser = new pb::MessageParser<SamplingTypeToValueData>(() => new SamplingTypeToValueData());
    public static pb::MessageParser<SamplingTypeToValueData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::Game.MetricsReflection.Descriptor.MessageTypes[5]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public SamplingTypeToValueData() {
    }

    /// <summary>
    /// The value-type lists are copied, so the clone and the source can then grow independently.
    /// </summary>
    public SamplingTypeToValueData(SamplingTypeToValueData other) : this() {
      dataSamplingTypes_ = other.dataSamplingTypes_.Clone();
      values_ = other.values_.Clone();
    }

    public SamplingTypeToValueData Clone() {
      return new SamplingTypeToValueData(this);
    }

    /// <summary>Field number for the "dataSamplingTypes" field.</summary>
    public const int DataSamplingTypesFieldNumber = 1;
    /// <summary>
    /// Under tag 10 (wire type 2), the codec writes the whole int list packed into one
    /// length-delimited record.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_dataSamplingTypes_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> dataSamplingTypes_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> DataSamplingTypes {
      get { return dataSamplingTypes_; }
    }

    /// <summary>Field number for the "values" field.</summary>
    public const int ValuesFieldNumber = 2;
    /// <summary>
    /// Tag 18 = (2 &lt;&lt; 3) | 2, so the long values are also written packed.
    /// </summary>
    private static readonly pb::FieldCodec<long> _repeated_values_codec
        = pb::FieldCodec.ForInt64(18);
    private readonly pbc::RepeatedField<long> values_ = new pbc::RepeatedField<long>();
    public pbc::RepeatedField<long> Values {
      get { return values_; }
    }

    public override bool Equals(object other) {
      return Equals(other as SamplingTypeToValueData);
    }

    /// <summary>
    /// Compares the types list first and then the values list, both in order. The same pairs stored
    /// in a different order compare unequal.
    /// </summary>
    public bool Equals(SamplingTypeToValueData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!dataSamplingTypes_.Equals(other.dataSamplingTypes_)) return false;
      if(!values_.Equals(other.values_)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= dataSamplingTypes_.GetHashCode();
      hash ^= values_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// An empty list writes nothing, so a message with no pairs encodes as zero bytes.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      dataSamplingTypes_.WriteTo(output, _repeated_dataSamplingTypes_codec);
      values_.WriteTo(output, _repeated_values_codec);
    }

    public int CalculateSize() {
      int size = 0;
      size += dataSamplingTypes_.CalculateSize(_repeated_dataSamplingTypes_codec);
      size += values_.CalculateSize(_repeated_values_codec);
      return size;
    }

    /// <summary>
    /// Appends both lists; merging 2 types and 2 values into 1 and 1 gives 3 and 3.
    /// </summary>
    public void MergeFrom(SamplingTypeToValueData other) {
      if (other == null) {
        return;
      }
      dataSamplingTypes_.Add(other.dataSamplingTypes_);
      values_.Add(other.values_);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          // Tag 10 is the packed form. Tag 8, (1 << 3) | 0, is a single unpacked varint from a
          // writer that does not pack. AddEntriesFrom accepts either, so both encodings end up in
          // the same list.
          case 10:
          case 8: {
            dataSamplingTypes_.AddEntriesFrom(input, _repeated_dataSamplingTypes_codec);
            break;
          }
          // The same pair of cases for field 2: 18 is packed, and 16 = (2 << 3) | 0 is a single
          // unpacked varint.
          case 18:
          case 16: {
            values_.AddEntriesFrom(input, _repeated_values_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Maps int reward types two ways by index. Fields 1 and 2 pair a reward type with a
  /// ResourceCodeToValueData of amounts, and fields 3 and 4 pair one with a ResourceCodeToValueData
  /// of occurrences. Both value lists use the same message type.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class ResourcesMetricsData : pb::IMessage<ResourcesMetricsData> {
    private static readonly pb::MessageParser<ResourcesMetricsData> _parser = new pb::MessageParser<ResourcesMetricsData>(() => new ResourcesMetricsData());
    public static pb::MessageParser<ResourcesMetricsData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::Game.MetricsReflection.Descriptor.MessageTypes[6]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public ResourcesMetricsData() {
    }

    public ResourcesMetricsData(ResourcesMetricsData other) : this() {
      // Each list is cloned, and the nested ResourceCodeToValueData elements are cloned as well,
      // so the copy shares no mutable state with the source.
      keysRewardTypesToResourceCodeAmounts_ = other.keysRewardTypesToResourceCodeAmounts_.Clone();
      valuesRewardTypesToResourceCodeAmounts_ = other.valuesRewardTypesToResourceCodeAmounts_.Clone();
      keysRewardTypesToResourceCodeOccurrences_ = other.keysRewardTypesToResourceCodeOccurrences_.Clone();
      valuesRewardTypesToResourceCodeOccurrences_ = other.valuesRewardTypesToResourceCodeOccurrences_.Clone();
    }

    public ResourcesMetricsData Clone() {
      return new ResourcesMetricsData(this);
    }

    /// <summary>Field number for the "keysRewardTypesToResourceCodeAmounts" field.</summary>
    public const int KeysRewardTypesToResourceCodeAmountsFieldNumber = 1;
    /// <summary>
    /// Field 1 int keys are written packed under tag 10.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_keysRewardTypesToResourceCodeAmounts_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> keysRewardTypesToResourceCodeAmounts_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> KeysRewardTypesToResourceCodeAmounts {
      get { return keysRewardTypesToResourceCodeAmounts_; }
    }

    /// <summary>Field number for the "valuesRewardTypesToResourceCodeAmounts" field.</summary>
    public const int ValuesRewardTypesToResourceCodeAmountsFieldNumber = 2;
    private static readonly pb::FieldCodec<global::Game.ResourceCodeToValueData> _repeated_valuesRewardTypesToResourceCodeAmounts_codec
        = pb::FieldCodec.ForMessage(18, global::Game.ResourceCodeToValueData.Parser);
    private readonly pbc::RepeatedField<global::Game.ResourceCodeToValueData> valuesRewardTypesToResourceCodeAmounts_ = new pbc::RepeatedField<global::Game.ResourceCodeToValueData>();
    public pbc::RepeatedField<global::Game.ResourceCodeToValueData> ValuesRewardTypesToResourceCodeAmounts {
      get { return valuesRewardTypesToResourceCodeAmounts_; }
    }

    /// <summary>Field number for the "keysRewardTypesToResourceCodeOccurrences" field.</summary>
    public const int KeysRewardTypesToResourceCodeOccurrencesFieldNumber = 3;
    /// <summary>
    /// Tag 26 = (3 &lt;&lt; 3) | 2 marks the packed form of the field-3 keys.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_keysRewardTypesToResourceCodeOccurrences_codec
        = pb::FieldCodec.ForInt32(26);
    private readonly pbc::RepeatedField<int> keysRewardTypesToResourceCodeOccurrences_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> KeysRewardTypesToResourceCodeOccurrences {
      get { return keysRewardTypesToResourceCodeOccurrences_; }
    }

    /// <summary>Field number for the "valuesRewardTypesToResourceCodeOccurrences" field.</summary>
    public const int ValuesRewardTypesToResourceCodeOccurrencesFieldNumber = 4;
    private static readonly pb::FieldCodec<global::Game.ResourceCodeToValueData> _repeated_valuesRewardTypesToResourceCodeOccurrences_codec
        = pb::FieldCodec.ForMessage(34, global::Game.ResourceCodeToValueData.Parser);
    private readonly pbc::RepeatedField<global::Game.ResourceCodeToValueData> valuesRewardTypesToResourceCodeOccurrences_ = new pbc::RepeatedField<global::Game.ResourceCodeToValueData>();
    public pbc::RepeatedField<global::Game.ResourceCodeToValueData> ValuesRewardTypesToResourceCodeOccurrences {
      get { return valuesRewardTypesToResourceCodeOccurrences_; }
    }

    public override bool Equals(object other) {
      return Equals(other as ResourcesMetricsData);
    }

    /// <summary>
    /// Equal only when amounts keys, amounts values, occurrences keys and occurrences values all
    /// match element by element in order.
    /// </summary>
    public bool Equals(ResourcesMetricsData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!keysRewardTypesToResourceCodeAmounts_.Equals(other.keysRewardTypesToResourceCodeAmounts_)) return false;
      if(!valuesRewardTypesToResourceCodeAmounts_.Equals(other.valuesRewardTypesToResourceCodeAmounts_)) return false;
      if(!keysRewardTypesToResourceCodeOccurrences_.Equals(other.keysRewardTypesToResourceCodeOccurrences_)) return false;
      if(!valuesRewardTypesToResourceCodeOccurrences_.Equals(other.valuesRewardTypesToResourceCodeOccurrences_)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= keysRewardTypesToResourceCodeAmounts_.GetHashCode();
      hash ^= valuesRewardTypesToResourceCodeAmounts_.GetHashCode();
      hash ^= keysRewardTypesToResourceCodeOccurrences_.GetHashCode();
      hash ^= valuesRewardTypesToResourceCodeOccurrences_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes fields 1 to 4 in order; each int key list becomes one packed record, and each nested
    /// value message becomes its own tagged record.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      keysRewardTypesToResourceCodeAmounts_.WriteTo(output, _repeated_keysRewardTypesToResourceCodeAmounts_codec);
      valuesRewardTypesToResourceCodeAmounts_.WriteTo(output, _repeated_valuesRewardTypesToResourceCodeAmounts_codec);
      keysRewardTypesToResourceCodeOccurrences_.WriteTo(output, _repeated_keysRewardTypesToResourceCodeOccurrences_codec);
      valuesRewardTypesToResourceCodeOccurrences_.WriteTo(output, _repeated_valuesRewardTypesToResourceCodeOccurrences_codec);
    }

    public int CalculateSize() {
      int size = 0;
      size += keysRewardTypesToResourceCodeAmounts_.CalculateSize(_repeated_keysRewardTypesToResourceCodeAmounts_codec);
      size += valuesRewardTypesToResourceCodeAmounts_.CalculateSize(_repeated_valuesRewardTypesToResourceCodeAmounts_codec);
      size += keysRewardTypesToResourceCodeOccurrences_.CalculateSize(_repeated_keysRewardTypesToResourceCodeOccurrences_codec);
      size += valuesRewardTypesToResourceCodeOccurrences_.CalculateSize(_repeated_valuesRewardTypesToResourceCodeOccurrences_codec);
      return size;
    }

    /// <summary>
    /// Appends all four lists. Merging a message holding one amounts pair into one holding two
    /// yields three keys and three values.
    /// </summary>
    public void MergeFrom(ResourcesMetricsData other) {
      if (other == null) {
        return;
      }
      keysRewardTypesToResourceCodeAmounts_.Add(other.keysRewardTypesToResourceCodeAmounts_);
      valuesRewardTypesToResourceCodeAmounts_.Add(other.valuesRewardTypesToResourceCodeAmounts_);
      keysRewardTypesToResourceCodeOccurrences_.Add(other.keysRewardTypesToResourceCodeOccurrences_);
      valuesRewardTypesToResourceCodeOccurrences_.Add(other.valuesRewardTypesToResourceCodeOccurrences_);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          // Field 1 keys accept the packed form (10) or the unpacked form (8).
          case 10:
          case 8: {
            keysRewardTypesToResourceCodeAmounts_.AddEntriesFrom(input, _repeated_keysRewardTypesToResourceCodeAmounts_codec);
            break;
          }
          // Message values have only the length-delimited form, so field 2 has just tag 18 and
          // needs no second case.
          case 18: {
            valuesRewardTypesToResourceCodeAmounts_.AddEntriesFrom(input, _repeated_valuesRewardTypesToResourceCodeAmounts_codec);
            break;
          }
          // 24 = (3 << 3) | 0 is the unpacked varint form of field 3, read into the same list as
          // packed tag 26.
          case 26:
          case 24: {
            keysRewardTypesToResourceCodeOccurrences_.AddEntriesFrom(input, _repeated_keysRewardTypesToResourceCodeOccurrences_codec);
            break;
          }
          case 34: {
            valuesRewardTypesToResourceCodeOccurrences_.AddEntriesFrom(input, _repeated_valuesRewardTypesToResourceCodeOccurrences_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Innermost pair list: ResourceCodes[i] names the code whose long value is Values[i].
  /// ResourcesMetricsData uses this type as the value for both of its maps.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class ResourceCodeToValueData : pb::IMessage<ResourceCodeToValueData> {
    private static readonly pb::MessageParser<ResourceCodeToValueData> _parser = new pb::MessageParser<ResourceCodeToValueData>(() => new ResourceCodeToValueData());
    public static pb::MessageParser<ResourceCodeToValueData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::Game.MetricsReflection.Descriptor.MessageTypes[7]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public ResourceCodeToValueData() {
    }

    public ResourceCodeToValueData(ResourceCodeToValueData other) : this() {
      resourceCodes_ = other.resourceCodes_.Clone();
      values_ = other.values_.Clone();
    }

    public ResourceCodeToValueData Clone() {
      return new ResourceCodeToValueData(this);
    }

    /// <summary>Field number for the "resourceCodes" field.</summary>
    public const int ResourceCodesFieldNumber = 1;
    /// <summary>
    /// Strings cannot be packed, so field 1 has only tag 10 here.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_resourceCodes_codec
        = pb::FieldCodec.ForString(10);
    private readonly pbc::RepeatedField<string> resourceCodes_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> ResourceCodes {
      get { return resourceCodes_; }
    }

    /// <summary>Field number for the "values" field.</summary>
    public const int ValuesFieldNumber = 2;
    /// <summary>
    /// Long values are written packed under tag 18 as varints; a negative value takes ten bytes.
    /// </summary>
    private static readonly pb::FieldCodec<long> _repeated_values_codec
        = pb::FieldCodec.ForInt64(18);
    private readonly pbc::RepeatedField<long> values_ = new pbc::RepeatedField<long>();
    public pbc::RepeatedField<long> Values {
      get { return values_; }
    }

    public override bool Equals(object other) {
      return Equals(other as ResourceCodeToValueData);
    }

    /// <summary>
    /// Equal when codes and values each match element by element in the same order.
    /// </summary>
    public bool Equals(ResourceCodeToValueData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!resourceCodes_.Equals(other.resourceCodes_)) return false;
      if(!values_.Equals(other.values_)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= resourceCodes_.GetHashCode();
      hash ^= values_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      resourceCodes_.WriteTo(output, _repeated_resourceCodes_codec);
      values_.WriteTo(output, _repeated_values_codec);
    }

    /// <summary>
    /// An empty message has size 0; each non-empty list adds its tag, a length prefix and its
    /// element bytes.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      size += resourceCodes_.CalculateSize(_repeated_resourceCodes_codec);
      size += values_.CalculateSize(_repeated_values_codec);
      return size;
    }

    /// <summary>
    /// Appends codes and values separately. Merging a message with 2 codes and 2 values into one
    /// with 1 and 1 gives 3 and 3.
    /// </summary>
    public void MergeFrom(ResourceCodeToValueData other) {
      if (other == null) {
        return;
      }
      resourceCodes_.Add(other.resourceCodes_);
      values_.Add(other.values_);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          // Each string arrives in its own tag-10 record, so this field has no unpacked
          // alternative.
          case 10: {
            resourceCodes_.AddEntriesFrom(input, _repeated_resourceCodes_codec);
            break;
          }
          // For field 2, tag 18 carries packed values and tag 16 a single varint; both are added
          // to Values.
          case 18:
          case 16: {
            values_.AddEntriesFrom(input, _repeated_values_codec);
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
