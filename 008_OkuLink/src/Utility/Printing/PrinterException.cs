/*
 * An internal exception that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace OkuLink.Utility.Printing
{
    internal class PrinterException : Exception
    {
        public PrinterException(String message) : base(message) { }
        public PrinterException(String message, Exception ex) : base(message, ex) { }
    }
}
