/*
 * Discovers devices and reports each one found through the callback.
 */
using System;

namespace Landanex.Scan
{
    public interface IScan
    {
        void Scan(Action<WeiXinDevice> callback);
    }
}
