/*
 * Defines two exception types that carry a 32-bit numeric code and build their message from it,
 * one for device error codes and one for stream I/O failures. The message shows the code as eight
 * hex digits, followed by the Description attribute of the matching enum member, or the member
 * name when it has none.
 */
using System;
using BoxPconn.Tools;

namespace BoxPconn
{
    public class PconnException : Exception
    {
        private UInt32 _excode;

        public PconnException(PconnExceptionCode code)
        {
            this._excode = (UInt32)code;
        }

        public PconnException(UInt32 code)
        {
            this._excode = code;
        }

        /// <summary>
        /// The raw code is kept, so values that have no named enum member remain available here.
        /// </summary>
        public UInt32 ExCode { get { return _excode; } }

        public PconnExceptionCode ExceptionCode
        {
            get
            {
                try
                {
                    return (PconnExceptionCode)_excode;
                }
                catch
                {
                    return PconnExceptionCode.ErrUnknow;
                }
            }

        }

        public override string Message
        {
            get
            {
                return String.Format("Error Code:0x{0:X8} {1}", _excode, this.ExceptionCode.GetEnumDescription());
            }
        }

    }

    /// <summary>
    /// AIOConnection checks this type's code to tell a read timeout, which keeps the stream, from
    /// other failures.
    /// </summary>
    public class PconnIoException : Exception
    {
        private UInt32 _excode;

        public PconnIoException(PconnIoCode pconnIoCode)
        {
            this._excode = (UInt32)pconnIoCode;
        }

        public UInt32 ExCode { get { return _excode; } }

        public PconnIoCode ExceptionCode
        {
            get
            {
                try
                {
                    return (PconnIoCode)_excode;
                }
                catch
                {
                    return PconnIoCode.ErrUnknow;
                }
            }

        }

        public override string Message
        {
            get
            {
                return String.Format("Error Code:0x{0:X8} {1}", _excode, this.ExceptionCode.GetEnumDescription());
            }
        }
    }



}
