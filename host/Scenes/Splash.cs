// Scene 0 "Splash": the logo scales in between a fade-in and a fade-out, then scene 1 loads.
using Learning;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Found by Scenes.Register through the name "BuildSplash". Fade In, the logo and Fade Out
        /// are added in that order, and Unity UI draws later siblings on top, so Fade Out covers
        /// the logo.
        /// </summary>
        static void BuildSplash()
        {
            var canvas = Build.Obj("Canvas", null, 640, 360, 1280, 720);
            canvas.AddComponent<Canvas>();
            var fadeIn = Build.Add<Image>("Fade In", canvas.transform, 0, 0, 1280, 720);
            fadeIn.sprite = Build.Art("Fade In");
            fadeIn.gameObject.SetActive(false);
            var logo = Build.Add<Image>("Splash Logo", canvas.transform, 0, 0, 400, 400);
            logo.sprite = Build.Art("Splash Logo");
            var scale = logo.gameObject.AddComponent<UI_Scale>();
            // At scale zero the logo is invisible until UI_Scale grows it; both fades start
            // hidden.
            logo.transform.localScale = Vector3.zero;
            var fadeOut = Build.Add<Image>("Fade Out", canvas.transform, 0, 0, 1280, 720);
            fadeOut.sprite = Build.Art("Fade Out");
            fadeOut.gameObject.SetActive(false);

            var splash = Build.Add<SplashController>("Splash Controller");
            // The controller's members are filled by name: the UI_Scale on the logo and the two
            // fade objects.
            Build.Set(splash, "_shopItems", ShopItems);
            Build.Set(splash, "_splashLogo", scale);
            Build.Set(splash, "_fadeIn", fadeIn.gameObject);
            Build.Set(splash, "_fadeOut", fadeOut.gameObject);
        }
    }
}
