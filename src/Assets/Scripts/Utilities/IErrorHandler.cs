/*
 * One method that hands an exception to the implementer for handling.
 */
using System;

namespace Assets.Scripts.Utilities
{
    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }
}
