/*
 * Each frame, fits the camera to a fixed 240-pixel-high game area scaled by a whole number. It
 * picks the 16:9, 16:10 or 4:3 width that best fits the screen, centres the image and publishes
 * the scale and ratio. After placing the camera, it checks for windowed/fullscreen switches. It
 * restores the remembered window size when leaving fullscreen and asks for the largest listed
 * resolution when entering it.
 */
using Assets.Scripts;
using Assets.Scripts.Config;
using Assets.Scripts.Game;
using Assets.Scripts.Graphics;
using UnityEngine;

/// <summary>
/// This script serves to force a specific game container aspect ratio by adjusting the camera's pixel rect every frame.
/// 
/// It also houses screen resolution management when switching between windowed and fullscreen mode,
/// as far as the platform settings allow changing the resolution.
/// </summary>
public class ForceAspectRatio : MonoBehaviour
{
    private GameManager _gameManager;
    private Camera _camera;

    private const int MIN_SCALE = 1;

    /// <summary>
    /// The whole-number zoom chosen in the last UpdateCameraSize call. Other code reads it; only
    /// this class sets it.
    /// </summary>
    public static int Scale { get; private set; }

    public static bool DorretraDebug = false;

    public void Start()
    {
        // The camera must be assigned before UpdateCameraSize, because that method writes its
        // pixelRect.
        _camera = GetComponent<Camera>();
        UpdateCameraSize();
        _isFullscreen = Screen.fullScreen;

        // The window size at startup becomes the size restored when leaving fullscreen.
        _preferredWidth = Screen.width;
        _preferredHeight = Screen.height;
    }

    public void Update()
    {
        if (_gameManager == null)
        {
            // The manager is cached after the first lookup, so the name search does not repeat
            // every frame.
            _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        }

        UpdateCameraSize();
    }

    private int _currentScreenWidth;
    private int _currentScreenHeight;

    private int _preferredWidth;
    private int _preferredHeight;

    private void RefreshScreenPreferences()
    {
        // Staying in fullscreen needs no work, so the method returns early.
        if (Screen.fullScreen && _isFullscreen)
        {
            return;
        }

        // A zero screen dimension is skipped, so a zero size is never remembered or requested.
        if (Screen.width == 0 || Screen.height == 0)
        {
            return;
        }

        if (Screen.fullScreen != _isFullscreen)
        {
            _isFullscreen = Screen.fullScreen;

            if (!_isFullscreen)
            {
                SetResolution(_preferredWidth, _preferredHeight, false);
            }
            else
            {
                // Keeps a resolution only if it is at least as large in both dimensions as the
                // best found so far. For the list 1280x720, 1920x1080, 1600x1200, this keeps
                // 1920x1080 and rejects 1600x1200 because its width is smaller.
                int bestWidth = 0;
                int bestHeight = 0;
                for (int i = 0; i < Screen.resolutions.Length; i++)
                {
                    if (Screen.resolutions[i].height >= bestHeight && Screen.resolutions[i].width >= bestWidth)
                    {
                        bestWidth = Screen.resolutions[i].width;
                        bestHeight = Screen.resolutions[i].height;
                    }
                }

                // With no listed resolutions, the current screen size is requested instead of 0x0.
                if (Screen.resolutions.Length == 0)
                {
                    bestWidth = Screen.width;
                    bestHeight = Screen.height;
                }

                SetResolution(bestWidth, bestHeight, true);
            }
        } else if (_isFullscreen)
        {
            if (_currentScreenWidth != Screen.width || _currentScreenHeight != Screen.height)
            {
                SetResolution(Screen.width, Screen.height, _isFullscreen);
            }
        }
        
        // While windowed, the current size is remembered on every frame so that user resizes
        // persist.
        if (!_isFullscreen)
        {
            _preferredWidth = Screen.width;
            _preferredHeight = Screen.height;
        }
    }

    private bool _isFullscreen;

    private void SetResolution(int width, int height, bool fullscreen)
    {
        // Resolution requests are dropped on platforms whose settings forbid changing resolution.
        if (!PlatformSettings.CanChangeResolution)
        {
            return;
        }

        if (width == 0 || height == 0)
            return;

        // Stores the screen size at the moment of the request for later comparison.
        _currentScreenWidth = Screen.width;
        _currentScreenHeight = Screen.height;

        Screen.SetResolution(width, height, fullscreen);
    }

    private void UpdateCameraSize()
    {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        const float width16x9 = 426;
        const float width16x10 = 384;
        const float width4x3 = 320;

        const float targetHeight = 240;

        // Scale is how many times the 240-pixel height fits the screen, with a minimum of 1. The
        // three widths are 240 multiplied by 16/9, 16/10 and 4/3, rounded down.
        int horizontalScale = Mathf.Max(MIN_SCALE, Mathf.FloorToInt(screenHeight / targetHeight));

        int scale16x9 = Mathf.FloorToInt(screenWidth / (horizontalScale * width16x9));
        int scale16x10 = Mathf.FloorToInt(screenWidth / (horizontalScale * width16x10));
        int scale4x3 = Mathf.FloorToInt(screenWidth / (horizontalScale * width4x3));

        // No ratio fits at the height-based scale, as on a narrow portrait screen, so scale is
        // based on width instead. For 800x1200: scale 5 gives all zeros, so scale becomes max(1,
        // 2) = 2. That gives 16:9 → 0, 16:10 → 1, 4:3 → 1.
        if (scale4x3 + scale16x9 + scale16x10 < 1)
        {
            horizontalScale = Mathf.Max(Mathf.FloorToInt(screenWidth / width16x9), Mathf.FloorToInt(screenWidth / width16x10));
            if (horizontalScale == 0)
                horizontalScale = 1;

            scale16x9 = Mathf.FloorToInt(screenWidth / (horizontalScale * width16x9));
            scale16x10 = Mathf.FloorToInt(screenWidth / (horizontalScale * width16x10));
            scale4x3 = Mathf.FloorToInt(screenWidth / (horizontalScale * width4x3));
        }

        AspectRatio cameraRatio = AspectRatio.Ratio4x3;

        // Because 4:3 is the narrowest, scale4x3 ≥ scale16x10 ≥ scale16x9. On ties, the wider
        // ratio wins. At 1920x1080 with scale 4, all three equal 1, so 16:9 is chosen.
        if ((scale16x9 >= scale16x10) && (scale16x9 >= scale4x3)) cameraRatio = AspectRatio.Ratio16x9;
        else if ((scale16x10 >= scale16x9) && (scale16x10 >= scale4x3)) cameraRatio = AspectRatio.Ratio16x10;

        if (CustomSettings.ForcedAspectRatio != AspectRatio.Automatic)
        {
            cameraRatio = CustomSettings.ForcedAspectRatio;
            float scaleTargetWidth = cameraRatio == AspectRatio.Ratio16x9 ? width16x9 : cameraRatio == AspectRatio.Ratio4x3 ? width4x3 : width16x10;
            // A forced ratio uses the largest scale at which both its width and the 240-pixel
            // height fit, with a minimum of 1.
            horizontalScale = Mathf.Max(MIN_SCALE, Mathf.Min(Mathf.FloorToInt(screenWidth / scaleTargetWidth), Mathf.FloorToInt(screenHeight / targetHeight)));
        }

        horizontalScale = Mathf.Max(horizontalScale, 1);

        CustomSettings.CurrentAspectRatio = cameraRatio;

        float targetWidth;
        switch (cameraRatio)
        {
            case AspectRatio.Ratio4x3: targetWidth = width4x3; break;
            case AspectRatio.Ratio16x9: targetWidth = width16x9; break;
            default: targetWidth = width16x10; break;
        }

        Scale = horizontalScale;

        float cameraPixelWidth = targetWidth * horizontalScale;
        float cameraPixelHeight = targetHeight * horizontalScale;
        // Centres the area; at 1920x1080 with 16:9 and scale 4, a 1704x960 rect is placed at
        // offset (108, 60).
        float cameraWidthOffset = Mathf.Max(0, (screenWidth - cameraPixelWidth) / 2);
        float cameraHeightOffset = Mathf.Max(0, (screenHeight - cameraPixelHeight) / 2);

        // In fullscreen without pixel-perfect mode, the image fills the screen. Screens wider than
        // 16:9 get a centred 16:9 strip at full height instead.
        if (CustomSettings.DisablePixelPerfect && _isFullscreen)
        {            
            if ((float)screenWidth / (float)screenHeight > 16 / 9f)
            {
                cameraPixelWidth = 16 / 9f * screenHeight;
                cameraPixelHeight = screenHeight;
                cameraWidthOffset = Mathf.Max(0, (screenWidth - cameraPixelWidth) / 2);
                cameraHeightOffset = Mathf.Max(0, (screenHeight - cameraPixelHeight) / 2);
            } else
            {
                cameraWidthOffset = 0;
                cameraHeightOffset = 0;
                cameraPixelWidth = screenWidth;
                cameraPixelHeight = screenHeight;
            }
        }

        _camera.pixelRect = new Rect(cameraWidthOffset, cameraHeightOffset, cameraPixelWidth, cameraPixelHeight);
        // Runs every frame after the camera is placed, so mode switches are handled here rather
        // than in Update.
        RefreshScreenPreferences();
    }
}
