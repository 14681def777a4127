/*
 * Serial parity choices; values 0–2 match System.IO.Ports.Parity's None, Odd, Even.
 */
using System.IO.Ports;

namespace BoxPconn.COM
{
    public enum ParityType { None,Odd,Even};
}
