/*
 * Shows or hides a map item. Items named "...Spawn" are hidden when spawn areas are off, and
 * top-down mode shows only the current storey and lower ones.
 */
using FullInspector;
using UnityEngine;

public class MapItem : PSMonoBehaviour
{
    [PSSerialize]
    public int storey;

    public virtual void UpdateVisibility(int currentStorey)
    {
        if (this.name.EndsWith("Spawn") && !KeyBindings.instance.showSpawnAreas)
        {
            this.gameObject.SetActive(false);
        }
        else if (CameraControl.instance.topDownOn)
        {
            this.gameObject.SetActive(currentStorey >= storey);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }
}
