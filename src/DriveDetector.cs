using System.Windows.Forms;

namespace ZALRONEX.MPO
{
    /// <summary>
    /// Handler signature for drive detector events.
    /// </summary>
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);
}
