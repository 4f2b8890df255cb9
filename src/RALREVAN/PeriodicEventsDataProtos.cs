#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class PeriodicEventsReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static PeriodicEventsReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChlCYXNlL1BlcmlvZGljRXZlbnRzLnByb3RvEgNNVEwiUgoSUGVyaW9kaWNF",
            "dmVudHNEYXRhEhwKFEV2ZW50X3RvX01vbWVudF9LZXlzGAEgAygJEh4KFkV2",
            "ZW50X3RvX01vbWVudF9WYWx1ZXMYAiADKAViBnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.PeriodicEventsData), global::RALREVAN.PeriodicEventsData.Parser, new[]{ "EventToMomentKeys", "EventToMomentValues" }, null, null, null)
          }));
    }
    #endregion

  }

  #region Messages
  /// <summary>
  ///Generated class (DO NOT EDIT !!!)
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class PeriodicEventsData : pb::IMessage<PeriodicEventsData> {
    private static readonly pb::MessageParser<PeriodicEventsData> _parser = new pb::MessageParser<PeriodicEventsData>(() => new PeriodicEventsData());
    private readonly pbc::RepeatedField<string> eventToMomentKeys_ = new pbc::RepeatedField<string>();
    private static readonly pb::FieldCodec<string> _repeated_eventToMomentKeys_codec
        = pb::FieldCodec.ForString(10);
    private readonly pbc::RepeatedField<int> eventToMomentValues_ = new pbc::RepeatedField<int>();
    private static readonly pb::FieldCodec<int> _repeated_eventToMomentValues_codec
        = pb::FieldCodec.ForInt32(18);

    public PeriodicEventsData() {
    }

    public PeriodicEventsData(PeriodicEventsData other) : this() {
      eventToMomentKeys_ = other.eventToMomentKeys_.Clone();
      eventToMomentValues_ = other.eventToMomentValues_.Clone();
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public static pb::MessageParser<PeriodicEventsData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::RALREVAN.PeriodicEventsReflection.Descriptor.MessageTypes[0]; }
    }

    public PeriodicEventsData Clone() {
      return new PeriodicEventsData(this);
    }

    public pbc::RepeatedField<string> EventToMomentKeys {
      get { return eventToMomentKeys_; }
    }

    public pbc::RepeatedField<int> EventToMomentValues {
      get { return eventToMomentValues_; }
    }

    public override bool Equals(object other) {
      return Equals(other as PeriodicEventsData);
    }

    public bool Equals(PeriodicEventsData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!eventToMomentKeys_.Equals(other.eventToMomentKeys_)) return false;
      if(!eventToMomentValues_.Equals(other.eventToMomentValues_)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= eventToMomentKeys_.GetHashCode();
      hash ^= eventToMomentValues_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      eventToMomentKeys_.WriteTo(output, _repeated_eventToMomentKeys_codec);
      eventToMomentValues_.WriteTo(output, _repeated_eventToMomentValues_codec);
    }

    public int CalculateSize() {
      int size = 0;
      size += eventToMomentKeys_.CalculateSize(_repeated_eventToMomentKeys_codec);
      size += eventToMomentValues_.CalculateSize(_repeated_eventToMomentValues_codec);
      return size;
    }

    public void MergeFrom(PeriodicEventsData other) {
      if (other == null) {
        return;
      }
      eventToMomentKeys_.Add(other.eventToMomentKeys_);
      eventToMomentValues_.Add(other.eventToMomentValues_);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            eventToMomentKeys_.AddEntriesFrom(input, _repeated_eventToMomentKeys_codec);
            break;
          }
          case 18:
          case 16: {
            eventToMomentValues_.AddEntriesFrom(input, _repeated_eventToMomentValues_codec);
            break;
          }
        }
      }
    }

  }
  #endregion

}

#endregion Designer generated code
