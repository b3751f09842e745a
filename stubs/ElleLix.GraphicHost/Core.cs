// Stand-in for ElleLix.Core: the primitive package interfaces of the configuration service, the
// attribute handle, the event and lock enums, and the attribute values (MxValue, MxReference) as a
// managed tagged value. Values are copied on every get and set, like the COM values they stand in for.
using System;
using System.Collections.Generic;

namespace ElleLix.Core
{
    public struct AttributeHandle
    {
        public short shPrimitiveId;
        public short shAttributeId;
        public short shPropertyId;
        public short shIndex1;
    }

    public enum EPACKAGESTATUS
    {
        ePackageGood = 0,
        ePackageWarning = 1,
        ePackageBad = 2,
    }

    public enum aaObjectEvent : short
    {
        OnObjectValidate = 1,
    }

    public enum aaPropertyID : short
    {
        aaPROPValue = 0,
        aaPROPLockEnum = 10,
    }

    public enum aaObjectLockLevel : short
    {
        aaLockUnlocked = 0,
        aaLockLocked = 1,
        aaLockDerived = 2,
    }

    public interface IPrimitiveShape
    {
        string FullName { get; }
    }

    public interface IPrimitivePackageSite
    {
        AttributeHandle GetAttributeHandle(string name);
        void GetAttribute(ref AttributeHandle handle, IMxValue value);
        void SetAttribute(ref AttributeHandle handle, IMxValue value);
        IPrimitiveShape GetPrimitiveShape(short primitiveId);
        void AddWarningMessage(string message);
    }

    public interface IPrimitivePackage
    {
        void Initialize(short primId, IPrimitivePackageSite primitivePackageSite);
        string SetHandler(ref AttributeHandle attrHandle, IMxValue mxValue);
        EPACKAGESTATUS Validate();
    }

    public interface IObjectEvent
    {
        void HandleEvent(int eventId, object optionalParameter);
    }

    public interface IMigratePrimitive
    {
        void MigratePrimitive(IPrimitivePackageSite readOnlyObjectToMigrateFrom, short originalPrimitiveId, out bool autoMigrateChildPrimitives);
    }

    public interface MxReference
    {
        string FullReferenceString { get; set; }
    }

    public class MxReferenceClass : MxReference
    {
        public string FullReferenceString { get; set; }
    }

    public interface IMxValue
    {
        void Empty();
        bool GetBoolean();
        void PutBoolean(bool value);
        int GetInteger();
        void PutInteger(int value);
        string GetString();
        void PutString(string value);
        void GetCustomStructVB(out int structId, ref byte[] data);
        void PutCustomStructVB(int structId, ref byte[] data);
        void GetCustomEnum(out string name, out short ordinal, out short primitiveType, out short ioFlags);
        void PutCustomEnum(string name, short ordinal, short primitiveType, short ioFlags);
        void PutMxReference(MxReference reference);
        void GetDimensionCount(out short count);
        void GetDimensionSize(out int size);
        void GetElement(int index, IMxValue value);
        void PutElement(int index, IMxValue value);
    }

    public interface MxValue : IMxValue
    {
    }

    /// <summary>
    /// A tagged value: empty, bool, int, string, custom struct (id and bytes), custom enum,
    /// reference, or a 1-based array of values.
    /// </summary>
    public class MxValueClass : MxValue
    {
        private enum Kind { Empty, Boolean, Integer, String, CustomStruct, CustomEnum, Reference, Array }

        private Kind m_kind;
        private object m_value;
        private int m_structId;
        private short m_ordinal, m_primitiveType, m_ioFlags;
        private List<MxValueClass> m_elements;

        public void Empty()
        {
            Set(Kind.Empty, null);
        }

        public bool GetBoolean()
        {
            switch (m_kind)
            {
                case Kind.Boolean: return (bool)m_value;
                case Kind.Integer: return (int)m_value != 0;
                case Kind.String: return bool.Parse((string)m_value);
                default: throw new InvalidCastException("The value is " + m_kind + ", not a boolean.");
            }
        }

        public void PutBoolean(bool value) { Set(Kind.Boolean, value); }

        public int GetInteger()
        {
            switch (m_kind)
            {
                case Kind.Integer: return (int)m_value;
                case Kind.Boolean: return (bool)m_value ? 1 : 0;
                case Kind.CustomEnum: return m_ordinal;
                default: throw new InvalidCastException("The value is " + m_kind + ", not an integer.");
            }
        }

        public void PutInteger(int value) { Set(Kind.Integer, value); }

        public string GetString()
        {
            switch (m_kind)
            {
                case Kind.Empty: return string.Empty;
                case Kind.Array: throw new InvalidCastException("The value is an array.");
                case Kind.CustomStruct: throw new InvalidCastException("The value is a custom struct.");
                default: return Convert.ToString(m_value);
            }
        }

        public void PutString(string value) { Set(Kind.String, value ?? string.Empty); }

        public void GetCustomStructVB(out int structId, ref byte[] data)
        {
            if (m_kind == Kind.Empty)
            {
                structId = 0;
                data = null;
                return;
            }
            if (m_kind != Kind.CustomStruct)
                throw new InvalidCastException("The value is " + m_kind + ", not a custom struct.");
            structId = m_structId;
            data = m_value == null ? null : (byte[])((byte[])m_value).Clone();
        }

        public void PutCustomStructVB(int structId, ref byte[] data)
        {
            Set(Kind.CustomStruct, data == null ? null : data.Clone());
            m_structId = structId;
        }

        public void GetCustomEnum(out string name, out short ordinal, out short primitiveType, out short ioFlags)
        {
            if (m_kind != Kind.CustomEnum && m_kind != Kind.Empty)
                throw new InvalidCastException("The value is " + m_kind + ", not a custom enum.");
            name = m_value as string;
            ordinal = m_ordinal;
            primitiveType = m_primitiveType;
            ioFlags = m_ioFlags;
        }

        public void PutCustomEnum(string name, short ordinal, short primitiveType, short ioFlags)
        {
            Set(Kind.CustomEnum, name);
            m_ordinal = ordinal;
            m_primitiveType = primitiveType;
            m_ioFlags = ioFlags;
        }

        public void PutMxReference(MxReference reference) { Set(Kind.Reference, reference.FullReferenceString); }

        public void GetDimensionCount(out short count) { count = (short)(m_kind == Kind.Array ? 1 : 0); }

        public void GetDimensionSize(out int size) { size = m_kind == Kind.Array ? m_elements.Count : 0; }

        /// <summary>Copies element <paramref name="index"/> (1-based) into <paramref name="value"/>.</summary>
        public void GetElement(int index, IMxValue value)
        {
            if (m_kind != Kind.Array || index < 1 || index > m_elements.Count)
                throw new IndexOutOfRangeException("No element " + index + ".");
            ((MxValueClass)value).CopyFrom(m_elements[index - 1]);
        }

        /// <summary>Stores a copy of <paramref name="value"/> at <paramref name="index"/> (1-based); a
        /// value that is not yet an array becomes an empty one first.</summary>
        public void PutElement(int index, IMxValue value)
        {
            if (index < 1)
                throw new IndexOutOfRangeException("No element " + index + ".");
            if (m_kind != Kind.Array)
            {
                Set(Kind.Array, null);
                m_elements = new List<MxValueClass>();
            }
            while (m_elements.Count < index)
                m_elements.Add(new MxValueClass());
            m_elements[index - 1] = ((MxValueClass)value).Clone();
        }

        public MxValueClass Clone()
        {
            MxValueClass copy = new MxValueClass();
            copy.CopyFrom(this);
            return copy;
        }

        public void CopyFrom(MxValueClass other)
        {
            m_kind = other.m_kind;
            m_value = other.m_value is byte[] bytes ? bytes.Clone() : other.m_value;
            m_structId = other.m_structId;
            m_ordinal = other.m_ordinal;
            m_primitiveType = other.m_primitiveType;
            m_ioFlags = other.m_ioFlags;
            m_elements = other.m_elements?.ConvertAll(e => e.Clone());
        }

        public override string ToString()
        {
            switch (m_kind)
            {
                case Kind.Array: return "[" + string.Join(", ", m_elements) + "]";
                case Kind.CustomStruct: return "struct " + m_structId + " (" + (m_value == null ? 0 : ((byte[])m_value).Length) + " bytes)";
                case Kind.CustomEnum: return "enum " + m_ordinal;
                default: return Convert.ToString(m_value);
            }
        }

        private void Set(Kind kind, object value)
        {
            m_kind = kind;
            m_value = value;
            m_elements = null;
            m_structId = 0;
            m_ordinal = m_primitiveType = m_ioFlags = 0;
        }
    }
}
