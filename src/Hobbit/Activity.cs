/*
 * Three reportable interface activities, plus an upgrade link-and-version contract.
 */
namespace EvnoRel
{
    public enum Activity
    {
        Show,
        Hide,
        Exit
    }

    public interface IUpgradeData
    {
        string UpgradeLink { get; set; }
        string Version { get; set; }
    }
}
