using System.Collections;
using UnityEngine;

public class CaptureScreenshot : MonoBehaviour
{
    public static CaptureScreenshot instance;

    public Texture2D logo;
    public Texture2D ScreenshotWithLogoTexture;

    // Gap in pixels between the logo and the screenshot's edges.
    const int LogoMargin = 10;

    void Awake()
    {
        instance = this;
    }

    public IEnumerator TakeScreenshotWithLogoCoroutine()
    {
        yield return new WaitForEndOfFrame();
        Texture2D shot = ScreenCapture.CaptureScreenshotAsTexture();
        if (logo != null)
        {
            // Texture rows start at the bottom, so the bottom-right corner is x at the right, y at the margin.
            int width = Mathf.Min(logo.width, shot.width - LogoMargin);
            int height = Mathf.Min(logo.height, shot.height - LogoMargin);
            if (width > 0 && height > 0)
            {
                int x = shot.width - width - LogoMargin;
                Color[] logoPixels = logo.GetPixels(0, 0, width, height);
                Color[] pixels = shot.GetPixels(x, LogoMargin, width, height);
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = Color.Lerp(pixels[i], logoPixels[i], logoPixels[i].a);
                }
                shot.SetPixels(x, LogoMargin, width, height, pixels);
            }
        }
        shot.Apply();
        ScreenshotWithLogoTexture = shot;
    }
}
