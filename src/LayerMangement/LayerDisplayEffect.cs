/*
 * Declares an empty internal class in the layer management namespace.
 */
namespace BackgroundControl.LayerMangement
{
    class LayerDisplayEffect
    {
    }
}
