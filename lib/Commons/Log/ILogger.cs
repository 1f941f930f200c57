/*
 * Contract through which callers log an exception as an error.
 */
using System;

namespace Qualero.LineGene.Commons.Log
{
    public interface ILogger
    {
        void Error(Exception exception);
    }
}
