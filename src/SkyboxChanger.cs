/*
 * Sets the scene skybox to the material whose index matches the dropdown on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
public class SkyboxChanger : MonoBehaviour
{
    public Material[] Skyboxes;
    Dropdown dropDown;

    public void Awake ()
    {
        dropDown = GetComponent<Dropdown>();
    }

    public void ChangeSkybox()
    {
        // The dropdown index must lie within Skyboxes, or indexing throws.
        RenderSettings.skybox = Skyboxes[dropDown.value];
    }

}
