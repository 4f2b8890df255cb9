#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class MTXManagerReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static MTXManagerReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVCYXNlL01UWE1hbmFnZXIucHJvdG8SA01UTBodQmFzZS9UcmFuc2FjdGlv",
            "bkhpc3RvcnkucHJvdG8iZQoOTVRYTWFuYWdlckRhdGESGgoSUmVjZW50VHJh",
            "bnNhY3Rpb25zGAEgAygJEjcKEnRyYW5zYWN0aW9uSGlzdG9yeRgCIAEoCzIb",
            "Lk1UTC5UcmFuc2FjdGlvbkhpc3RvcnlEYXRhYgZwcm90bzM="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::RALREVAN.TransactionHistoryReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.MTXManagerData), global::RALREVAN.MTXManagerData.Parser, new[]{ "RecentTransactions", "TransactionHistory" }, null, null, null)
          }));
    }
    #endregion

  }

  #region Messages
  /// <summary>
  ///Generated class (DO NOT EDIT !!!)
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class MTXManagerData : pb::IMessage<MTXManagerData> {
    public const int RecentTransactionsFieldNumber = 1;
    public const int TransactionHistoryFieldNumber = 2;
    private static readonly pb::MessageParser<MTXManagerData> _parser = new pb::MessageParser<MTXManagerData>(() => new MTXManagerData());
    private readonly pbc::RepeatedField<string> recentTransactions_ = new pbc::RepeatedField<string>();
    private static readonly pb::FieldCodec<string> _repeated_recentTransactions_codec
        = pb::FieldCodec.ForString(10);
    private global::RALREVAN.TransactionHistoryData transactionHistory_;

    public MTXManagerData() {
    }

    public MTXManagerData(MTXManagerData other) : this() {
      recentTransactions_ = other.recentTransactions_.Clone();
      TransactionHistory = other.transactionHistory_ != null ? other.TransactionHistory.Clone() : null;
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public static pb::MessageParser<MTXManagerData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::RALREVAN.MTXManagerReflection.Descriptor.MessageTypes[0]; }
    }

    public MTXManagerData Clone() {
      return new MTXManagerData(this);
    }

    public pbc::RepeatedField<string> RecentTransactions {
      get { return recentTransactions_; }
    }

    public global::RALREVAN.TransactionHistoryData TransactionHistory {
      get { return transactionHistory_; }
      set {
        transactionHistory_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as MTXManagerData);
    }

    public bool Equals(MTXManagerData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!recentTransactions_.Equals(other.recentTransactions_)) return false;
      if (!object.Equals(TransactionHistory, other.TransactionHistory)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= recentTransactions_.GetHashCode();
      if (transactionHistory_ != null) hash ^= TransactionHistory.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      recentTransactions_.WriteTo(output, _repeated_recentTransactions_codec);
      if (transactionHistory_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(TransactionHistory);
      }
    }

    public int CalculateSize() {
      int size = 0;
      size += recentTransactions_.CalculateSize(_repeated_recentTransactions_codec);
      if (transactionHistory_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(TransactionHistory);
      }
      return size;
    }

    public void MergeFrom(MTXManagerData other) {
      if (other == null) {
        return;
      }
      recentTransactions_.Add(other.recentTransactions_);
      if (other.transactionHistory_ != null) {
        if (transactionHistory_ == null) {
          transactionHistory_ = new global::RALREVAN.TransactionHistoryData();
        }
        TransactionHistory.MergeFrom(other.TransactionHistory);
      }
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            recentTransactions_.AddEntriesFrom(input, _repeated_recentTransactions_codec);
            break;
          }
          case 18: {
            if (transactionHistory_ == null) {
              transactionHistory_ = new global::RALREVAN.TransactionHistoryData();
            }
            input.ReadMessage(transactionHistory_);
            break;
          }
        }
      }
    }

  }
  #endregion

}

#endregion Designer generated code
