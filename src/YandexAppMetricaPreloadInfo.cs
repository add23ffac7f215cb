/*
 * Holds a tracking id that is fixed at construction, plus a dictionary of extra string pairs that
 * starts empty and that callers fill in.
 */
using System.Collections.Generic;

[System.Serializable]
public sealed class YandexAppMetricaPreloadInfo {
    public YandexAppMetricaPreloadInfo(string trackingId) {
        TrackingId = trackingId;
        AdditionalInfo = new Dictionary<string, string>();
    }

    public string TrackingId { get; private set; }
    public Dictionary<string, string> AdditionalInfo { get; private set; }
}
