/*
 * Defines a Protocol Buffers message for one asset record: an id, a name, a file path, three unit
 * strings, a list of AssetGeometry items, optional MeshDataMsg data, two opaque byte blobs, a map
 * from unsigned 64-bit keys to values, and a list of StyleInfoMsg styles. Callers build instances
 * with the constructors or the static Parser and then fill the properties. The Google.Protobuf
 * runtime serializes through WriteTo, InternalWriteTo and CalculateSize, and parses through
 * MergeFrom and InternalMergeFrom. Writer and reader must agree on every wire tag, which is the
 * field number times eight plus the wire type. Fields left at their empty default are never
 * written, and unrecognized input fields are kept and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Autodesk.GeometryUtilitiesService.Grpc {

  #region Messages

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class AssetInfoMsg : pb::IMessage<AssetInfoMsg>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One parser is shared by all callers. Its factory makes a fresh empty instance for each
    /// parse, and that instance is then filled through MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<AssetInfoMsg> _parser = new pb::MessageParser<AssetInfoMsg>(() => new AssetInfoMsg());
    /// <summary>
    /// Holds fields whose tags the parse switch does not recognize. It stays null until such a
    /// field arrives, so every use below checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<AssetInfoMsg> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Picks this message's descriptor by its position, index 4, in the message list of the
      // CommonReflection file descriptor. Reflection-based tools such as the JSON formatter used
      // by ToString depend on it.
      get { return global::Autodesk.GeometryUtilitiesService.Grpc.CommonReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AssetInfoMsg() {
      // OnConstruction is a partial hook. If no other part of the class implements it, the
      // language drops the call entirely.
      OnConstruction();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AssetInfoMsg(AssetInfoMsg other) : this() {
      id_ = other.id_;
      name_ = other.name_;
      geometries_ = other.geometries_.Clone();
      filePath_ = other.filePath_;
      meshData_ = other.meshData_ != null ? other.meshData_.Clone() : null;
      displayAngleUnits_ = other.displayAngleUnits_;
      displayLengthUnits_ = other.displayLengthUnits_;
      lengthUnits_ = other.lengthUnits_;
      ttmeshBytes_ = other.ttmeshBytes_;
      polygonStyleIndex_ = other.polygonStyleIndex_.Clone();
      subEntityStylesBytes_ = other.subEntityStylesBytes_;
      styles_ = other.styles_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AssetInfoMsg Clone() {
      return new AssetInfoMsg(this);
    }

    /// <summary>Field number for the "Id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Every string field starts as "" rather than null. The setters throw ArgumentNullException on
    /// null, so the Length checks elsewhere never meet a null string.
    /// </summary>
    private string id_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Id {
      get { return id_; }
      set {
        id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Name" field.</summary>
    public const int NameFieldNumber = 2;
    private string name_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name {
      get { return name_; }
      set {
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Geometries" field.</summary>
    public const int GeometriesFieldNumber = 3;
    /// <summary>
    /// Tag 26 is (3 &lt;&lt; 3) | 2, a length-delimited entry. Each geometry is written as its own
    /// tagged entry, and an empty list writes nothing.
    /// </summary>
    private static readonly pb::FieldCodec<global::Autodesk.GeometryUtilitiesService.Grpc.AssetGeometry> _repeated_geometries_codec
        = pb::FieldCodec.ForMessage(26, global::Autodesk.GeometryUtilitiesService.Grpc.AssetGeometry.Parser);
    private readonly pbc::RepeatedField<global::Autodesk.GeometryUtilitiesService.Grpc.AssetGeometry> geometries_ = new pbc::RepeatedField<global::Autodesk.GeometryUtilitiesService.Grpc.AssetGeometry>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Autodesk.GeometryUtilitiesService.Grpc.AssetGeometry> Geometries {
      get { return geometries_; }
    }

    /// <summary>Field number for the "FilePath" field.</summary>
    public const int FilePathFieldNumber = 4;
    private string filePath_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string FilePath {
      get { return filePath_; }
      set {
        filePath_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "MeshData" field.</summary>
    public const int MeshDataFieldNumber = 5;
    /// <summary>
    /// MeshData is the only field with no non-null default. Null means absent, and the setter
    /// accepts null, which clears the field.
    /// </summary>
    private global::Autodesk.GeometryUtilitiesService.Grpc.MeshDataMsg meshData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Autodesk.GeometryUtilitiesService.Grpc.MeshDataMsg MeshData {
      get { return meshData_; }
      set {
        meshData_ = value;
      }
    }

    /// <summary>Field number for the "DisplayAngleUnits" field.</summary>
    public const int DisplayAngleUnitsFieldNumber = 6;
    private string displayAngleUnits_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DisplayAngleUnits {
      get { return displayAngleUnits_; }
      set {
        displayAngleUnits_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "DisplayLengthUnits" field.</summary>
    public const int DisplayLengthUnitsFieldNumber = 7;
    private string displayLengthUnits_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DisplayLengthUnits {
      get { return displayLengthUnits_; }
      set {
        displayLengthUnits_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "LengthUnits" field.</summary>
    public const int LengthUnitsFieldNumber = 8;
    private string lengthUnits_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string LengthUnits {
      get { return lengthUnits_; }
      set {
        lengthUnits_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "TtmeshBytes" field.</summary>
    public const int TtmeshBytesFieldNumber = 9;
    /// <summary>
    /// The default is the zero-length ByteString.Empty, and a zero-length value is treated as not
    /// set and is never written.
    /// </summary>
    private pb::ByteString ttmeshBytes_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString TtmeshBytes {
      get { return ttmeshBytes_; }
      set {
        ttmeshBytes_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "PolygonStyleIndex" field.</summary>
    public const int PolygonStyleIndexFieldNumber = 10;
    /// <summary>
    /// Each map entry goes out under tag 82, which is (10 &lt;&lt; 3) | 2. Inside each entry the
    /// key uses tag 8 ((1 &lt;&lt; 3) | 0) and the value uses tag 16 ((2 &lt;&lt; 3) | 0). Both are
    /// varints with a default of 0.
    /// </summary>
    private static readonly pbc::MapField<ulong, ulong>.Codec _map_polygonStyleIndex_codec
        = new pbc::MapField<ulong, ulong>.Codec(pb::FieldCodec.ForUInt64(8, 0UL), pb::FieldCodec.ForUInt64(16, 0UL), 82);
    private readonly pbc::MapField<ulong, ulong> polygonStyleIndex_ = new pbc::MapField<ulong, ulong>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::MapField<ulong, ulong> PolygonStyleIndex {
      get { return polygonStyleIndex_; }
    }

    /// <summary>Field number for the "SubEntityStylesBytes" field.</summary>
    public const int SubEntityStylesBytesFieldNumber = 11;
    private pb::ByteString subEntityStylesBytes_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString SubEntityStylesBytes {
      get { return subEntityStylesBytes_; }
      set {
        subEntityStylesBytes_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Styles" field.</summary>
    public const int StylesFieldNumber = 12;
    /// <summary>
    /// Tag 98 is (12 &lt;&lt; 3) | 2, so each style is written as a separate length-delimited
    /// entry.
    /// </summary>
    private static readonly pb::FieldCodec<global::Autodesk.GeometryUtilitiesService.Grpc.StyleInfoMsg> _repeated_styles_codec
        = pb::FieldCodec.ForMessage(98, global::Autodesk.GeometryUtilitiesService.Grpc.StyleInfoMsg.Parser);
    private readonly pbc::RepeatedField<global::Autodesk.GeometryUtilitiesService.Grpc.StyleInfoMsg> styles_ = new pbc::RepeatedField<global::Autodesk.GeometryUtilitiesService.Grpc.StyleInfoMsg>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Autodesk.GeometryUtilitiesService.Grpc.StyleInfoMsg> Styles {
      get { return styles_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as-cast gives null for any other type, so comparing with a non-AssetInfoMsg object
      // returns false.
      return Equals(other as AssetInfoMsg);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(AssetInfoMsg other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared in declaration order and the method exits at the first difference.
      // Strings use ordinal equality, ByteString compares contents, repeated fields compare
      // element by element in order, and MeshData goes through object.Equals so that two nulls
      // count as equal.
      if (Id != other.Id) return false;
      if (Name != other.Name) return false;
      if(!geometries_.Equals(other.geometries_)) return false;
      if (FilePath != other.FilePath) return false;
      if (!object.Equals(MeshData, other.MeshData)) return false;
      if (DisplayAngleUnits != other.DisplayAngleUnits) return false;
      if (DisplayLengthUnits != other.DisplayLengthUnits) return false;
      if (LengthUnits != other.LengthUnits) return false;
      if (TtmeshBytes != other.TtmeshBytes) return false;
      if (!PolygonStyleIndex.Equals(other.PolygonStyleIndex)) return false;
      if (SubEntityStylesBytes != other.SubEntityStylesBytes) return false;
      if(!styles_.Equals(other.styles_)) return false;
      // Unknown fields take part in equality, so two messages with the same known fields but
      // different unrecognized input are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in each non-default field. Empty strings and blobs are
      // skipped, which keeps the result consistent with Equals, where an empty value and an unset
      // value are the same thing.
      int hash = 1;
      if (Id.Length != 0) hash ^= Id.GetHashCode();
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      hash ^= geometries_.GetHashCode();
      if (FilePath.Length != 0) hash ^= FilePath.GetHashCode();
      if (meshData_ != null) hash ^= MeshData.GetHashCode();
      if (DisplayAngleUnits.Length != 0) hash ^= DisplayAngleUnits.GetHashCode();
      if (DisplayLengthUnits.Length != 0) hash ^= DisplayLengthUnits.GetHashCode();
      if (LengthUnits.Length != 0) hash ^= LengthUnits.GetHashCode();
      if (TtmeshBytes.Length != 0) hash ^= TtmeshBytes.GetHashCode();
      hash ^= PolygonStyleIndex.GetHashCode();
      if (SubEntityStylesBytes.Length != 0) hash ^= SubEntityStylesBytes.GetHashCode();
      hash ^= styles_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage goes back into InternalWriteTo below through the IBufferMessage interface.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in field-number order, each as a tag followed by a payload. For
      // example, Id "ab" becomes the bytes 10, 2, then the two characters.
      if (Id.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Id);
      }
      if (Name.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Name);
      }
      // Repeated and map fields are written without a guard because an empty collection emits no
      // bytes.
      geometries_.WriteTo(ref output, _repeated_geometries_codec);
      if (FilePath.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(FilePath);
      }
      if (meshData_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(MeshData);
      }
      if (DisplayAngleUnits.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(DisplayAngleUnits);
      }
      if (DisplayLengthUnits.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(DisplayLengthUnits);
      }
      if (LengthUnits.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(LengthUnits);
      }
      if (TtmeshBytes.Length != 0) {
        output.WriteRawTag(74);
        output.WriteBytes(TtmeshBytes);
      }
      polygonStyleIndex_.WriteTo(ref output, _map_polygonStyleIndex_codec);
      if (SubEntityStylesBytes.Length != 0) {
        output.WriteRawTag(90);
        output.WriteBytes(SubEntityStylesBytes);
      }
      styles_.WriteTo(ref output, _repeated_styles_codec);
      // Unknown fields are appended after all known fields, so a parse and rewrite keeps them but
      // may move them to the end.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // The total must equal exactly what InternalWriteTo emits. Every tag here is below 128, so
      // each takes one varint byte, which is the leading 1. For example, Id "abc" adds 1 + (1
      // length byte + 3) = 5.
      int size = 0;
      if (Id.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
      }
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      size += geometries_.CalculateSize(_repeated_geometries_codec);
      if (FilePath.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FilePath);
      }
      if (meshData_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MeshData);
      }
      if (DisplayAngleUnits.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DisplayAngleUnits);
      }
      if (DisplayLengthUnits.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DisplayLengthUnits);
      }
      if (LengthUnits.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LengthUnits);
      }
      if (TtmeshBytes.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(TtmeshBytes);
      }
      // The map codec counts each entry's tag, its length prefix and its key and value varints.
      size += polygonStyleIndex_.CalculateSize(_map_polygonStyleIndex_codec);
      if (SubEntityStylesBytes.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(SubEntityStylesBytes);
      }
      size += styles_.CalculateSize(_repeated_styles_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(AssetInfoMsg other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // A scalar is copied only when it is non-empty in the source. Merging can therefore
      // overwrite a field but can never clear it back to "".
      if (other.Id.Length != 0) {
        Id = other.Id;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      // Repeated fields append. Merging the same source twice doubles its geometries and styles.
      geometries_.Add(other.geometries_);
      if (other.FilePath.Length != 0) {
        FilePath = other.FilePath;
      }
      // MeshData is merged recursively rather than replaced. An empty instance is created first
      // when this message has none.
      if (other.meshData_ != null) {
        if (meshData_ == null) {
          MeshData = new global::Autodesk.GeometryUtilitiesService.Grpc.MeshDataMsg();
        }
        MeshData.MergeFrom(other.MeshData);
      }
      if (other.DisplayAngleUnits.Length != 0) {
        DisplayAngleUnits = other.DisplayAngleUnits;
      }
      if (other.DisplayLengthUnits.Length != 0) {
        DisplayLengthUnits = other.DisplayLengthUnits;
      }
      if (other.LengthUnits.Length != 0) {
        LengthUnits = other.LengthUnits;
      }
      if (other.TtmeshBytes.Length != 0) {
        TtmeshBytes = other.TtmeshBytes;
      }
      // Entries from the source replace entries with the same key, and keys found only here are
      // kept.
      polygonStyleIndex_.MergeFrom(other.PolygonStyleIndex);
      if (other.SubEntityStylesBytes.Length != 0) {
        SubEntityStylesBytes = other.SubEntityStylesBytes;
      }
      styles_.Add(other.styles_);
      // Unknown fields from both messages are combined, and a null set on either side is handled
      // by UnknownFieldSet.MergeFrom.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or the current length limit, and that ends the
      // loop. Tags may come in any order and may repeat.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // An unrecognized tag is stored along with its payload instead of being dropped, so it
            // survives a rewrite.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // When a scalar field appears more than once in the input, the last value wins because
            // each read overwrites the one before.
            Id = input.ReadString();
            break;
          }
          case 18: {
            Name = input.ReadString();
            break;
          }
          case 26: {
            // AddEntriesFrom reads one geometry per occurrence of tag 26 and appends it to
            // whatever the list already holds.
            geometries_.AddEntriesFrom(ref input, _repeated_geometries_codec);
            break;
          }
          case 34: {
            FilePath = input.ReadString();
            break;
          }
          case 42: {
            // A repeated MeshData entry is merged into the same instance instead of replacing it,
            // matching the merge behaviour of MergeFrom.
            if (meshData_ == null) {
              MeshData = new global::Autodesk.GeometryUtilitiesService.Grpc.MeshDataMsg();
            }
            input.ReadMessage(MeshData);
            break;
          }
          case 50: {
            DisplayAngleUnits = input.ReadString();
            break;
          }
          case 58: {
            DisplayLengthUnits = input.ReadString();
            break;
          }
          case 66: {
            LengthUnits = input.ReadString();
            break;
          }
          case 74: {
            // ReadBytes returns a new ByteString, so the stored value does not alias the input
            // buffer.
            TtmeshBytes = input.ReadBytes();
            break;
          }
          case 82: {
            // Each occurrence of tag 82 carries one key and value pair. A later pair with the same
            // key overwrites the earlier one.
            polygonStyleIndex_.AddEntriesFrom(ref input, _map_polygonStyleIndex_codec);
            break;
          }
          case 90: {
            SubEntityStylesBytes = input.ReadBytes();
            break;
          }
          case 98: {
            // Styles accumulate across all occurrences of tag 98 in input order, and that order is
            // kept when the message is written.
            styles_.AddEntriesFrom(ref input, _repeated_styles_codec);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
