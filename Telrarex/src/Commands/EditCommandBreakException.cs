/*
 * Exception type that adds no data or message beyond Exception.
 */
using System;

namespace Telrarex.Commands
{
    internal class EditCommandBreakException : Exception
    {
        public EditCommandBreakException()
            : base()
        {
        }
    }
}
