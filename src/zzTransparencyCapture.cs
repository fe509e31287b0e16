/*
 * Recovers transparency by rendering the main camera twice, over solid black and over solid white,
 * and comparing the two readouts pixel by pixel; clear flags and background colour are restored
 * afterwards. capture returns a new texture the caller must destroy, and the file overload writes
 * it as PNG and destroys it even if writing throws.
 */
using UnityEngine;
using System;
using System.IO;

public class zzTransparencyCapture {
    
    public static Texture2D capture(Rect pRect) {
		Camera cam = Camera.main;
        Texture2D returnTexture;
        
        CameraClearFlags oClearSetting = cam.clearFlags;
        Color oColor = cam.backgroundColor;
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = Color.black;
        cam.Render();
        Texture2D blackTexture = captureView(pRect);
        cam.backgroundColor = Color.white;
        cam.Render();
        
        Texture2D whiteTexture = captureView(pRect);
        for (int x = 0; x < whiteTexture.width; x++) {
            for (int y = 0; y < whiteTexture.height; y++) {
                Color c1 = blackTexture.GetPixel(x,y);
                Color c2 = whiteTexture.GetPixel(x,y);
                // Pixels whose black-pass colour equals Color.clear keep the white-pass colour.
                if (c1 != Color.clear) whiteTexture.SetPixel(x,y,getColor(c1, c2));
            }
        }
        whiteTexture.Apply();
        returnTexture = whiteTexture;
        
        UnityEngine.Object.DestroyImmediate(blackTexture);
		cam.backgroundColor = oColor;
		cam.clearFlags = oClearSetting;
        return returnTexture;
    }
    
    public static Texture2D captureScreenshot() {
        return capture(new Rect(0.0f, 0.0f, Screen.width, Screen.height));
    }
    
    public static void captureScreenshot(String pFileName) {
        Texture2D t = captureScreenshot();
        try {
            using (FileStream stream = new FileStream(pFileName, FileMode.Create)) {
                BinaryWriter binary = new BinaryWriter(stream);
                binary.Write(t.EncodeToPNG());
            }
        } finally {
            UnityEngine.Object.DestroyImmediate(t);
        }
    }
    
    private static Color getColor(Color pColorWhenBlack, Color pColorWhenWhite) {
        float alpha = getAlpha(pColorWhenBlack.r, pColorWhenWhite.r);
        return new Color(pColorWhenBlack.r/alpha, pColorWhenBlack.g/alpha, pColorWhenBlack.b/alpha, alpha);
    }
    
    /// <summary>
    /// Only red sets alpha: a half-transparent red pixel reads r 0.5 over black and 1.0 over white,
    /// so alpha is 1 + 0.5 - 1 = 0.5, and getColor divides by it to restore r 1; a pixel that reads
    /// the same on both passes is opaque.
    /// </summary>
    private static float getAlpha(float pColorWhenZero, float pColorWhenOne) {
        return 1.0f + pColorWhenZero - pColorWhenOne;     
    }
    
    private static Texture2D captureView(Rect pRect) {
        // Reads the current render target at pRect into the texture's origin; width and height are
        // truncated to whole pixels.
        Texture2D viewPoints = new Texture2D((int)pRect.width, (int)pRect.height, TextureFormat.ARGB32, false);
        viewPoints.ReadPixels(pRect,0,0,false);
        return viewPoints;
    }
}
