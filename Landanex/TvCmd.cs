/*
 * Key names whose spellings match the key words sent to devices.
 */
namespace Landanex
{
    public enum TvCmd
    {
        left,
        right,
        ok,
        up,
        down,
        _return,
        menu,
        home,
        plus,
        minus
    }
}
