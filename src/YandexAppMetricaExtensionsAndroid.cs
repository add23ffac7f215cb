/*
 * Extension that builds a new Android Java Location object from a Coordinates value, setting only
 * its latitude and longitude through JNI calls.
 */
using UnityEngine;

public static class YandexAppMetricaExtensionsAndroid {
    public static AndroidJavaObject ToLocation(this Coordinates self) {
        var results = new AndroidJavaObject("android.location.Location", string.Empty);
        results.Call("setLatitude", self.Latitude);
        results.Call("setLongitude", self.Longitude);
        return results;
    }
}
