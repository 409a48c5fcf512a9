/*
 * Builds a new Icon from an embedded resource stream on every access.
 */
using System.Drawing;

namespace EvnoRel.Properties
{
    internal static class Resources
    {
        internal static Icon icon16x16 => new Icon(typeof(Resources).Assembly.GetManifestResourceStream("icon16x16.ico"));
    }
}
