/*
 * Carries no message or data, so only its type tells callers what happened.
 */
using System;
namespace Client.download
{
    //ユーザーの中止による例外
    class CancelException : Exception
    {
        public CancelException()
            : base()
        {
        }
    }
}
