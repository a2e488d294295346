/*
 * Carries a hook message and its lParam to handlers; Message and LParam are fixed at construction,
 * while handlers may set Handled and Result.
 */
using System;

namespace Zenmevel.Core
{
    internal class HookEventArgs : EventArgs
    {
        private bool fHandled;
        private nint hRetValue;

        public bool Handled { get => fHandled; set => fHandled = value; }
        public nint Result { get => hRetValue; set => hRetValue = value; }
        public int Message => msg;
        public nint LParam => lParam;

        private readonly int msg;
        private readonly nint lParam;

        public HookEventArgs(int msg, nint lParam)
        {
            this.msg = msg;
            this.lParam = lParam;
        }
    }
}
