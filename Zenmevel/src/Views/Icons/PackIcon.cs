/*
 * Fills path data and view-box size from the kind's catalog entry.
 */
namespace Zenmevel.Views.Icons;


public class PackIcon : VectorStringIcon {
    public PackIcon(PackIconKind kind) {
        var info = PackIconService.GetInfo(kind);
        Data = info.Item2;
        ViewBoxSize = info.Item1;
    }
}
