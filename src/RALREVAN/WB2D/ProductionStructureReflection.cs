/*
 * Defines the protobuf message ProductionStructureData, with a bytes field BaseData (field 1) and
 * a repeated string field SelectedProductionVisuals (field 2). It also defines a reflection holder
 * whose static constructor builds the file descriptor from embedded serialized data. Parser
 * creates instances and MergeFrom(CodedInputStream) fills them from the wire format. WriteTo and
 * CalculateSize write a message back out and report its size, while Clone, Equals and GetHashCode
 * copy or compare both fields. The message Descriptor reads the first message type of that file
 * descriptor, so the holder's static constructor runs before any descriptor is used.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB2D {

  /// <summary>Holder for reflection information generated from WB2D/ProductionStructure.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static partial class ProductionStructureReflection {
    #region Descriptor
    /// <summary>File descriptor for WB2D/ProductionStructure.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static ProductionStructureReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5XQjJEL1Byb2R1Y3Rpb25TdHJ1Y3R1cmUucHJvdG8SCE1UTC5XQjJEIk4K",
            "F1Byb2R1Y3Rpb25TdHJ1Y3R1cmVEYXRhEhAKCGJhc2VEYXRhGAEgASgMEiEK",
            "GXNlbGVjdGVkUHJvZHVjdGlvblZpc3VhbHMYAiADKAliBnByb3RvMw=="));
      // No dependency descriptors are passed; the type info ties the message class and its Parser
      // to the property names BaseData and SelectedProductionVisuals, in field order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.WB2D.ProductionStructureData), global::RALREVAN.WB2D.ProductionStructureData.Parser, new[]{ "BaseData", "SelectedProductionVisuals" }, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed partial class ProductionStructureData : pb::IMessage<ProductionStructureData> {
    /// <summary>
    /// Created once and shared; each parse starts from a fresh empty message made by the lambda.
    /// </summary>
    private static readonly pb::MessageParser<ProductionStructureData> _parser = new pb::MessageParser<ProductionStructureData>(() => new ProductionStructureData());
    public static pb::MessageParser<ProductionStructureData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::RALREVAN.WB2D.ProductionStructureReflection.Descriptor.MessageTypes[0]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public ProductionStructureData() {
    }

    public ProductionStructureData(ProductionStructureData other) : this() {
      // ByteString is immutable in Google.Protobuf, so sharing the reference is fine. The repeated
      // field is cloned, so later adds to one copy don't reach the other.
      baseData_ = other.baseData_;
      selectedProductionVisuals_ = other.selectedProductionVisuals_.Clone();
    }

    public ProductionStructureData Clone() {
      return new ProductionStructureData(this);
    }

    /// <summary>Field number for the "baseData" field.</summary>
    public const int BaseDataFieldNumber = 1;
    /// <summary>
    /// Starts empty rather than null, and the setter rejects null with an ArgumentNullException, so
    /// BaseData is never null.
    /// </summary>
    private pb::ByteString baseData_ = pb::ByteString.Empty;
    public pb::ByteString BaseData {
      get { return baseData_; }
      set {
        baseData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "selectedProductionVisuals" field.</summary>
    public const int SelectedProductionVisualsFieldNumber = 2;
    private static readonly pb::FieldCodec<string> _repeated_selectedProductionVisuals_codec
        = pb::FieldCodec.ForString(18);
    private readonly pbc::RepeatedField<string> selectedProductionVisuals_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> SelectedProductionVisuals {
      get { return selectedProductionVisuals_; }
    }

    public override bool Equals(object other) {
      return Equals(other as ProductionStructureData);
    }

    public bool Equals(ProductionStructureData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // ByteString equality compares contents, not references.
      if (BaseData != other.BaseData) return false;
      if(!selectedProductionVisuals_.Equals(other.selectedProductionVisuals_)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      // Empty bytes add nothing to the hash, matching WriteTo, which skips them.
      if (BaseData.Length != 0) hash ^= BaseData.GetHashCode();
      hash ^= selectedProductionVisuals_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      // A field at its proto3 default is not written, so empty bytes produce nothing; 10 is field
      // 1 with wire type 2: (1 << 3) | 2 = 10.
      if (BaseData.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(BaseData);
      }
      selectedProductionVisuals_.WriteTo(output, _repeated_selectedProductionVisuals_codec);
    }

    public int CalculateSize() {
      int size = 0;
      if (BaseData.Length != 0) {
        // One byte for tag 10, plus the length prefix, plus the bytes; for example, 5 bytes of
        // data cost 1 + 1 + 5 = 7.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(BaseData);
      }
      size += selectedProductionVisuals_.CalculateSize(_repeated_selectedProductionVisuals_codec);
      return size;
    }

    public void MergeFrom(ProductionStructureData other) {
      if (other == null) {
        return;
      }
      if (other.BaseData.Length != 0) {
        // Non-empty bytes from other replace ours, but strings are appended rather than replaced,
        // so merging the same message twice repeats them.
        BaseData = other.BaseData;
      }
      selectedProductionVisuals_.Add(other.selectedProductionVisuals_);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input; any tag other than 10 or 18 is skipped, so other
      // fields don't stop parsing.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            // If field 1 appears more than once, each occurrence overwrites the last, so the final
            // value wins.
            BaseData = input.ReadBytes();
            break;
          }
          case 18: {
            // Appends each string read under tag 18 and keeps the entries already present.
            selectedProductionVisuals_.AddEntriesFrom(input, _repeated_selectedProductionVisuals_codec);
            break;
          }
        }
      }
    }

  }

  #endregion

  }

#endregion Designer generated code
