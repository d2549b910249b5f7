using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Sends the tutorial funnel to the analytics service.
/// </summary>
public class AnalyticsManager
{
    #region Singleton
    public static AnalyticsManager Instance { get; } = new AnalyticsManager();
    #endregion

    #region PublicMethods
    /// <summary>
    /// Sends one step of the tutorial funnel, such as "step01", as one custom event.
    /// </summary>
    public void TutorialFunelSteps(string step)
    {
        Analytics.CustomEvent("TutorialFunelSteps", new Dictionary<string, object> { { "step", step } });
    }
    #endregion
}
