/*
 * Finds the entry in Unity's list of supported screen resolutions that is closest to a requested
 * width, height and refresh rate. GetResolutionFor passes the search to GetResolutionIndexFor,
 * then indexes Screen.resolutions with the result. The other properties read the current screen
 * state straight from Unity.
 */
using UnityEngine;


public static class TTScreen
{
    public static Resolution[] resolutions { get { return Screen.resolutions; } }

    public static Resolution currentResolution { get { return Screen.currentResolution; } }

    public static Vector2 currentScreenSize { get { return new Vector2(Screen.width, Screen.height); } }

    /*****
     * 
     *  DESC:   Given a resolution, it tries to find an exact match in the resolutions array using the found resolution
     *          or tries to find the most optimal resolution choice
     * 
     * *****/
    public static Resolution GetResolutionFor(int width, int height, int refreshRate)
    {
        int foundResolutionIndex = GetResolutionIndexFor(width, height, refreshRate);

        Resolution[] resolutions = TTScreen.resolutions;
        return resolutions[foundResolutionIndex];
    }

    public static int GetResolutionIndexFor(int width, int height, int refreshRate)
    {
        Resolution[] allResolutions = TTScreen.resolutions;

        // If any requested value is zero, the search is skipped and the middle entry is returned.
        // For example, with 9 resolutions this returns index 4.
        if (width == 0 || height == 0 || refreshRate == 0)
        {
            return allResolutions.Length / 2;
        }

        int resultResolutionIndex = 0;
        float best = 0;

        for (int current = 0; current < allResolutions.Length; ++current)
        {
            // Each ratio is the smaller value divided by the larger, so it lies in (0,1] and
            // equals 1 on an exact match. For example, a requested width of 1920 against a
            // candidate of 1280 gives 0.667. Refresh rate is weighted by 0.1, so size decides the
            // result and refresh rate mostly breaks ties.
            float widthBest = Mathf.Min(width, allResolutions[current].width) / Mathf.Max(width, (float)allResolutions[current].width);
            float heightBest = Mathf.Min(height, allResolutions[current].height) / Mathf.Max(height, (float)allResolutions[current].height);
            float refreshRateBest = Mathf.Min(refreshRate, allResolutions[current].refreshRate) / Mathf.Max(refreshRate, (float)allResolutions[current].refreshRate) * 0.1f;

            float total = widthBest + heightBest + refreshRateBest;

            // Because the test is >=, a later entry with an equal score replaces an earlier one.
            // Since best starts at 0, the first entry is always accepted as a starting candidate.
            if (total >= best)
            {
                resultResolutionIndex = current;
                best = total;
            }
        }

        return resultResolutionIndex;
    }
}
