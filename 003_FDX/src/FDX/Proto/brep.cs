/*
 * Defines the BrepTopologicalData protocol buffer message and the file descriptor that describes
 * it. The static BrepReflection constructor builds the descriptor from embedded serialized bytes,
 * links the two imported descriptors, and registers the message with its seven property names and
 * the SourceGeometryTypeEnum type. BrepTopologicalData holds a byte body, two nested messages, a
 * geometry-type enum and three double tolerances. Its own wire code writes, sizes, merges and
 * parses these fields by one-byte tags. Any field it does not recognize is carried in
 * _unknownFields, so reading and rewriting a message keeps that data.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace FDX.Proto {

  /// <summary>Holder for reflection information generated from brep.proto</summary>
  public static partial class BrepReflection {

    #region Descriptor
    /// <summary>File descriptor for brep.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Set once by the static constructor, which the runtime runs before the first read of
    /// Descriptor, so the getter does not see it unset.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static BrepReflection() {
      // The serialized descriptor is held as base64 and decoded here. FromGeneratedCode parses
      // these bytes as a descriptor, so the text has to stay exactly as it is.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgpicmVwLnByb3RvEglGRFguUHJvdG8aFXN1YkVudGl0eVN0eWxlcy5wcm90",
            "bxocc3ViT2JqZWN0UGVyc2lzdGVudElkcy5wcm90byKlAgoTQnJlcFRvcG9s",
            "b2dpY2FsRGF0YRIMCgRib2R5GAEgASgMEjIKD3N1YkVudGl0eVN0eWxlcxgC",
            "IAEoCzIZLkZEWC5Qcm90by5TdWJFbnRpdHlTeWxlcxJDChdkYXRhSWRUb1Bl",
            "cnNpc3RlbnRJZE1hcBgDIAEoCzIiLkZEWC5Qcm90by5EYXRhSWRUb1BlcnNp",
            "c3RlbnRJZE1hcBI9ChJzb3VyY2VHZW9tZXRyeVR5cGUYBCABKA4yIS5GRFgu",
            "UHJvdG8uU291cmNlR2VvbWV0cnlUeXBlRW51bRIYChBhbmd1bGFyVG9sZXJh",
            "bmNlGA0gASgBEhcKD2xpbmVhclRvbGVyYW5jZRgOIAEoARIVCg1wYXJhVG9s",
            "ZXJhbmNlGA8gASgBKoQCChZTb3VyY2VHZW9tZXRyeVR5cGVFbnVtEh8KG2tT",
            "b3VyY2VHZW9tZXRyeVR5cGVfVW5rbm93bhAAEiEKHWtTb3VyY2VHZW9tZXRy",
            "eVR5cGVfQnJlcE1peGVkEAESIQoda1NvdXJjZUdlb21ldHJ5VHlwZV9CcmVw",
            "U29saWQQAhIhCh1rU291cmNlR2VvbWV0cnlUeXBlX0JyZXBTaGVldBADEh8K",
            "G2tTb3VyY2VHZW9tZXRyeVR5cGVfU3VyZmFjZRAEEiAKHGtTb3VyY2VHZW9t",
            "ZXRyeVR5cGVfQnJlcFdpcmUQBRIdChlrU291cmNlR2VvbWV0cnlUeXBlX0N1",
            "cnZlEAZCA/gBAWIGcHJvdG8z"));
      // Reading the imported files' Descriptor properties runs their static constructors first.
      // The property-name array must list the seven properties in the same order as the message's
      // fields, because reflection pairs them by position.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::FDX.Proto.SubEntityStylesReflection.Descriptor, global::FDX.Proto.SubObjectPersistentIdsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::FDX.Proto.SourceGeometryTypeEnum), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::FDX.Proto.BrepTopologicalData), global::FDX.Proto.BrepTopologicalData.Parser, new[]{ "Body", "SubEntityStyles", "DataIdToPersistentIdMap", "SourceGeometryType", "AngularTolerance", "LinearTolerance", "ParaTolerance" }, null, null, null, null)
          }));
    }
    #endregion
  }
  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  [global::ProtoBuf.ProtoContractAttribute()]
  public sealed partial class BrepTopologicalData : pb::IMessage<BrepTopologicalData>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory makes an empty message that parsing then fills through
    /// MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<BrepTopologicalData> _parser = new pb::MessageParser<BrepTopologicalData>(() => new BrepTopologicalData());
    /// <summary>
    /// Stays null until a field with an unhandled tag is read, which is why each use either checks
    /// for null or passes it to UnknownFieldSet helpers that accept null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BrepTopologicalData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 is this message because it is the only message registered by BrepReflection.
      get { return global::FDX.Proto.BrepReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BrepTopologicalData() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BrepTopologicalData(BrepTopologicalData other) : this() {
      // ByteString is immutable, so sharing the reference is enough. The two nested messages are
      // copied through their Clone methods, so a null source field stays null in the copy.
      body_ = other.body_;
      subEntityStyles_ = other.subEntityStyles_ != null ? other.subEntityStyles_.Clone() : null;
      dataIdToPersistentIdMap_ = other.dataIdToPersistentIdMap_ != null ? other.dataIdToPersistentIdMap_.Clone() : null;
      sourceGeometryType_ = other.sourceGeometryType_;
      angularTolerance_ = other.angularTolerance_;
      linearTolerance_ = other.linearTolerance_;
      paraTolerance_ = other.paraTolerance_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BrepTopologicalData Clone() {
      return new BrepTopologicalData(this);
    }

    /// <summary>Field number for the "body" field.</summary>
    public const int BodyFieldNumber = 1;
    private pb::ByteString body_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Body {
      get { return body_; }
      set {
        // A null value is rejected with ArgumentNullException. An empty body is ByteString.Empty,
        // which is also the default and is not written to the wire.
        body_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "subEntityStyles" field.</summary>
    public const int SubEntityStylesFieldNumber = 2;
    /// <summary>
    /// Null means absent: the wire code writes this field only when it is non-null, and the getter
    /// returns null rather than an empty instance.
    /// </summary>
    private global::FDX.Proto.SubEntitySyles subEntityStyles_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::FDX.Proto.SubEntitySyles SubEntityStyles {
      get { return subEntityStyles_; }
      set {
        subEntityStyles_ = value;
      }
    }

    /// <summary>Field number for the "dataIdToPersistentIdMap" field.</summary>
    public const int DataIdToPersistentIdMapFieldNumber = 3;
    private global::FDX.Proto.DataIdToPersistentIdMap dataIdToPersistentIdMap_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::FDX.Proto.DataIdToPersistentIdMap DataIdToPersistentIdMap {
      get { return dataIdToPersistentIdMap_; }
      set {
        dataIdToPersistentIdMap_ = value;
      }
    }

    /// <summary>Field number for the "sourceGeometryType" field.</summary>
    public const int SourceGeometryTypeFieldNumber = 4;
    /// <summary>
    /// The default is the zero member, so an unset type and an explicit kSourceGeometryType_Unknown
    /// look the same on the wire.
    /// </summary>
    private global::FDX.Proto.SourceGeometryTypeEnum sourceGeometryType_ = global::FDX.Proto.SourceGeometryTypeEnum.kSourceGeometryType_Unknown;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::FDX.Proto.SourceGeometryTypeEnum SourceGeometryType {
      get { return sourceGeometryType_; }
      set {
        sourceGeometryType_ = value;
      }
    }

    /// <summary>Field number for the "angularTolerance" field.</summary>
    public const int AngularToleranceFieldNumber = 13;
    /// <summary>
    /// The three tolerances default to 0, and a 0 value is not serialized. A reader therefore
    /// cannot tell an unset tolerance from one set to 0.
    /// </summary>
    private double angularTolerance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double AngularTolerance {
      get { return angularTolerance_; }
      set {
        angularTolerance_ = value;
      }
    }

    /// <summary>Field number for the "linearTolerance" field.</summary>
    public const int LinearToleranceFieldNumber = 14;
    private double linearTolerance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double LinearTolerance {
      get { return linearTolerance_; }
      set {
        linearTolerance_ = value;
      }
    }

    /// <summary>Field number for the "paraTolerance" field.</summary>
    public const int ParaToleranceFieldNumber = 15;
    private double paraTolerance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ParaTolerance {
      get { return paraTolerance_; }
      set {
        paraTolerance_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BrepTopologicalData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BrepTopologicalData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // ByteString's equality operator compares contents, not references.
      if (Body != other.Body) return false;
      // object.Equals treats two nulls as equal, and a null nested message as different from an
      // empty one.
      if (!object.Equals(SubEntityStyles, other.SubEntityStyles)) return false;
      if (!object.Equals(DataIdToPersistentIdMap, other.DataIdToPersistentIdMap)) return false;
      if (SourceGeometryType != other.SourceGeometryType) return false;
      // Doubles are compared by bit pattern, so a NaN equals an identical NaN, while 0.0 and -0.0
      // are unequal.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(AngularTolerance, other.AngularTolerance)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(LinearTolerance, other.LinearTolerance)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ParaTolerance, other.ParaTolerance)) return false;
      // Unknown fields take part in the comparison, so two messages that differ only in
      // unrecognized data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-default field. A message with every field at its default
      // and no unknown fields hashes to 1.
      int hash = 1;
      if (Body.Length != 0) hash ^= Body.GetHashCode();
      if (subEntityStyles_ != null) hash ^= SubEntityStyles.GetHashCode();
      if (dataIdToPersistentIdMap_ != null) hash ^= DataIdToPersistentIdMap.GetHashCode();
      if (SourceGeometryType != 0) hash ^= SourceGeometryType.GetHashCode();
      // Uses the same bitwise comparer as Equals, so messages that compare equal also hash equal.
      if (AngularTolerance != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(AngularTolerance);
      if (LinearTolerance != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(LinearTolerance);
      if (ParaTolerance != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ParaTolerance);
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
      // Hands off to the buffer path, which ends in InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is (field number << 3) | wire type. The body is field 1 with length-delimited
      // type 2, giving 8 + 2 = 10; fields 2 and 3 give 18 and 26 the same way. Fields at their
      // default are skipped.
      if (Body.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(Body);
      }
      if (subEntityStyles_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(SubEntityStyles);
      }
      if (dataIdToPersistentIdMap_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(DataIdToPersistentIdMap);
      }
      if (SourceGeometryType != 0) {
        // Field 4 with varint type 0 gives 32, and the enum is written as its integer value.
        output.WriteRawTag(32);
        output.WriteEnum((int) SourceGeometryType);
      }
      if (AngularTolerance != 0D) {
        // Field 13 with 64-bit type 1 gives 104 + 1 = 105. Likewise, field 14 gives 113 and field
        // 15 gives 121.
        output.WriteRawTag(105);
        output.WriteDouble(AngularTolerance);
      }
      if (LinearTolerance != 0D) {
        output.WriteRawTag(113);
        output.WriteDouble(LinearTolerance);
      }
      if (ParaTolerance != 0D) {
        output.WriteRawTag(121);
        output.WriteDouble(ParaTolerance);
      }
      if (_unknownFields != null) {
        // Unrecognized fields are written after all known ones.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // This must match InternalWriteTo field for field, because the length prefix of an enclosing
      // message is taken from this size.
      int size = 0;
      if (Body.Length != 0) {
        // Every tag here is below 128, so its varint takes one byte, hence the added 1.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Body);
      }
      if (subEntityStyles_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SubEntityStyles);
      }
      if (dataIdToPersistentIdMap_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DataIdToPersistentIdMap);
      }
      if (SourceGeometryType != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) SourceGeometryType);
      }
      if (AngularTolerance != 0D) {
        // One tag byte plus a fixed 8-byte double makes 9 bytes, whatever the value.
        size += 1 + 8;
      }
      if (LinearTolerance != 0D) {
        size += 1 + 8;
      }
      if (ParaTolerance != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BrepTopologicalData other) {
      // Merging null changes nothing.
      if (other == null) {
        return;
      }
      if (other.Body.Length != 0) {
        // Only non-default values overwrite, so merging a message with an empty body leaves the
        // current body in place.
        Body = other.Body;
      }
      if (other.subEntityStyles_ != null) {
        // A missing nested message is first created empty, so the incoming one is merged into it
        // field by field instead of replacing it.
        if (subEntityStyles_ == null) {
          SubEntityStyles = new global::FDX.Proto.SubEntitySyles();
        }
        SubEntityStyles.MergeFrom(other.SubEntityStyles);
      }
      if (other.dataIdToPersistentIdMap_ != null) {
        if (dataIdToPersistentIdMap_ == null) {
          DataIdToPersistentIdMap = new global::FDX.Proto.DataIdToPersistentIdMap();
        }
        DataIdToPersistentIdMap.MergeFrom(other.DataIdToPersistentIdMap);
      }
      if (other.SourceGeometryType != 0) {
        SourceGeometryType = other.SourceGeometryType;
      }
      if (other.AngularTolerance != 0D) {
        AngularTolerance = other.AngularTolerance;
      }
      if (other.LinearTolerance != 0D) {
        LinearTolerance = other.LinearTolerance;
      }
      if (other.ParaTolerance != 0D) {
        ParaTolerance = other.ParaTolerance;
      }
      // Combines both unknown-field sets; the helper accepts either side being null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads through the buffer path, which ends in InternalMergeFrom below.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unhandled tags are kept rather than dropped, so they can be written back out.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A repeated body tag overwrites the earlier value, so the last one wins.
            Body = input.ReadBytes();
            break;
          }
          case 18: {
            // If field 2 appears more than once, later occurrences merge into the same instance
            // instead of replacing it.
            if (subEntityStyles_ == null) {
              SubEntityStyles = new global::FDX.Proto.SubEntitySyles();
            }
            input.ReadMessage(SubEntityStyles);
            break;
          }
          case 26: {
            if (dataIdToPersistentIdMap_ == null) {
              DataIdToPersistentIdMap = new global::FDX.Proto.DataIdToPersistentIdMap();
            }
            input.ReadMessage(DataIdToPersistentIdMap);
            break;
          }
          case 32: {
            // A number with no named member is still stored, as a cast value of the enum type.
            SourceGeometryType = (global::FDX.Proto.SourceGeometryTypeEnum) input.ReadEnum();
            break;
          }
          case 105: {
            AngularTolerance = input.ReadDouble();
            break;
          }
          case 113: {
            LinearTolerance = input.ReadDouble();
            break;
          }
          case 121: {
            ParaTolerance = input.ReadDouble();
            break;
          }
        }
      }
    }
  }
  #endregion
}

#endregion Designer generated code
