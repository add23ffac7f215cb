/*
 * Collects small gameplay helpers: a timed self-destroy, a follower that tracks an object with a
 * height-dependent vertical offset and optional camera-edge clamping, GUID-based prefab lookup (a
 * linear scan and a variant cached per list instance), in-place partial shuffling, a static
 * singleton holder, flag and sprite helpers, recursive transform search and a Vector2 comparer.
 * The GUID searchers rely on objects carrying a GuidForObject with a parsable GUID string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;
using UnityEngine.Purchasing;

#region Store

public class StoreManager {
    
}

#endregion

#region Others
/// <summary>
/// Destroys its object TimeBeforeDestroy seconds after each enable.
/// </summary>
public class DelayedDestroyBehaviour : MonoBehaviour {
    public float TimeBeforeDestroy = 0.708f;

    void OnEnable() {
        Destroy(gameObject, TimeBeforeDestroy);
    }
}

/// <summary>
/// Moves its own transform after ObjectToFollow with a vertical offset that depends on the target's
/// height. OnFinishLoad and ForceSet snap into place; LateUpdate follows each frame and, for a
/// camera, clamps to the horizontal borders.
/// </summary>
public class FollowBehaviour : EventBehaviour {
    public GameObject ObjectToFollow;

    public float YOffsetTop = 1f;
    public float dampTime = 0.15f;
    public float offsetYOnTop = 1f;
    public float delayOffsetAnimation = 1f;

    public DogBehaviour movementBehaviour;
    public SleepController sleepController;

    /// <summary>
    /// Y band across which the vertical offset blends from YUnderGroundOffset to YOffsetTop.
    /// </summary>
    public float TopLerpBorder;
    public float BottomLerpBorder;

    /// <summary>
    /// newOffset switches between offsetYOnTop and 0 when the dog's on-top state flips; only
    /// ForceSet applies it.
    /// </summary>
    private float newOffset;
    private float oldOffset;
    private bool prevOnTopValue;

    public bool maxTop;

    public Vector3 velocity;


    public bool isCameraFollow;
    public float leftCameraBorder;
    public float rightCameraBOrder;
    private float cameraHalfSize;
    public float YUnderGroundOffset;
    public float XOffset;
    public bool isPlayerFollowObject;


    // Use this for initialization
    void Start() {
        // Throws when DogBehaviour.instance is not set, so the dog has to exist before this Start
        // runs.
        newOffset = 0f;
        oldOffset = 0f;
        if (ObjectToFollow == null && isPlayerFollowObject)
        {
            ObjectToFollow = PlayerController.Instance.gameObject;
        }

        movementBehaviour = DogBehaviour.instance;
        if (movementBehaviour == null)
            throw new Exception("Movement Behaviour " + gameObject);

        prevOnTopValue = movementBehaviour.OnTopSurface();
        if (movementBehaviour != null && prevOnTopValue) {
            newOffset = offsetYOnTop;
            oldOffset = newOffset;
        }

        if (isCameraFollow)
        {
            // Only x of these points is used, giving half the visible world width; the 0.7 height
            // factor does not affect it.
            Vector3 right = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height*0.7f, Camera.main.nearClipPlane));
            Vector3 left = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane));
            cameraHalfSize = Mathf.Abs(left.x - right.x)/2f;
            // Shifts the right border by how far the map is wider than 52 columns, e.g. a width of
            // 60 moves it 8 units right.
            rightCameraBOrder += MapController.MAP_WIDTH - 52;
        }
    }

    [ExEventHandler(typeof(ApplicationEvents.OnFinishLoad))]
    public void OnFinishLoad(ApplicationEvents.OnFinishLoad e) {
        if (movementBehaviour != null && prevOnTopValue != movementBehaviour.OnTopSurface()) {
            prevOnTopValue = movementBehaviour.OnTopSurface();
            oldOffset = newOffset;
            newOffset = prevOnTopValue ? offsetYOnTop : 0f;
        }
        float speedValue = sleepController != null && sleepController.IsSleeping ? Time.time/400f : Time.time;

        var x = ObjectToFollow.transform.position.x + XOffset;
        var y = ObjectToFollow.transform.position.y;
        if (TopLerpBorder < BottomLerpBorder)
            TopLerpBorder = BottomLerpBorder;
        // Below the band the underground offset applies, at or above it the top offset, and inside
        // it a blend: with Bottom 0, Top 10 and y 5, t = 1 - 5/10 = 0.5, halfway between the two.
        if (y < BottomLerpBorder)
            y += YUnderGroundOffset;
        else if (y >= TopLerpBorder)
            y += YOffsetTop;
        else if (Mathf.Abs(TopLerpBorder - BottomLerpBorder) != 0f)
            y += Mathf.Lerp(YUnderGroundOffset, YOffsetTop,
                1f - Mathf.Abs(TopLerpBorder - y)/Mathf.Abs(TopLerpBorder - BottomLerpBorder));
        else y += YUnderGroundOffset;


        Vector3 target = new Vector3(x, y, transform.position.z);
        // Caps the height at 2.3 when maxTop is set.
        if (maxTop && y > 2.3f)
        {
            target.y = 2.3f;
        }

        transform.position = target;
    }

    // Update is called once per frame
    void LateUpdate() {
        if (movementBehaviour != null && prevOnTopValue != movementBehaviour.OnTopSurface()) 
        {
            prevOnTopValue = movementBehaviour.OnTopSurface();
            oldOffset = newOffset;
            newOffset = prevOnTopValue ? offsetYOnTop : 0f;
        }
        // Lerp factor for x: 1 snaps to the target each frame; while sleeping it is Time.time/400,
        // e.g. 0.25 at 100 seconds, and Mathf.Lerp clamps it so it becomes a full snap after 400
        // seconds.
        float speedValue = sleepController != null && sleepController.IsSleeping ? Time.time/400f : 1f;

        var x = Mathf.Lerp(transform.position.x, ObjectToFollow.transform.position.x + XOffset, speedValue);
        var y = ObjectToFollow.transform.position.y;
        if (TopLerpBorder < BottomLerpBorder) 
            TopLerpBorder = BottomLerpBorder;
        if (y < BottomLerpBorder)
            y += YUnderGroundOffset;
        else if (y >= TopLerpBorder)
            y += YOffsetTop;
        else if (Mathf.Abs(TopLerpBorder - BottomLerpBorder) != 0f)
            y += Mathf.Lerp(YUnderGroundOffset, YOffsetTop,
                1f - Mathf.Abs(TopLerpBorder - y)/Mathf.Abs(TopLerpBorder - BottomLerpBorder));
        else y += YUnderGroundOffset;


        Vector3 target = new Vector3(x, y, transform.position.z);
        if (maxTop)
        {
            if(target.y > 2.3f)
                target.y = 2.3f;
        }



        // The left edge is clamped first and the right second, so when the view is wider than the
        // space between the borders the right border decides.
        if (isCameraFollow)
        {
            float min = target.x - cameraHalfSize;
            if (min < leftCameraBorder)
            {
                target.x = leftCameraBorder + cameraHalfSize;
            }

            float max = target.x + cameraHalfSize;
            if (max > rightCameraBOrder)
            {
                target.x = rightCameraBOrder - cameraHalfSize;
            }
        }

        transform.position = target;
    }

    /// <summary>
    /// Snaps to the target plus newOffset, ignoring XOffset, the lerp band and every clamp.
    /// </summary>
    public void ForceSet() {
        if (movementBehaviour != null && prevOnTopValue != movementBehaviour.OnTopSurface()) {
            prevOnTopValue = movementBehaviour.OnTopSurface();
            oldOffset = newOffset;
            newOffset = prevOnTopValue ? offsetYOnTop : 0f;
        }

        Vector3 target = new Vector3(ObjectToFollow.transform.position.x, ObjectToFollow.transform.position.y + newOffset,
            transform.position.z);
        transform.position = target;
    }
}
#endregion


public static class GameObjectExtension {
    /// <summary>
    /// Does nothing when the object has no SpriteRenderer.
    /// </summary>
    public static void SetSprite(this GameObject go, Sprite sprite) {
        var sr = go.GetComponent<SpriteRenderer>();
        if (sr != null)
            go.GetComponent<SpriteRenderer>().sprite = sprite;
    }

    public static SpriteRenderer spriteRenderer(this GameObject go) {
        return go.GetComponent<SpriteRenderer>();
    }
}

public class GuidForObject : MonoBehaviour {
    private Guid itemGuid = Guid.Empty;
    public string ItemGUIDString;


    public bool IsEditable = false;

    /// <summary>
    /// Returns the stored GUID, or parses ItemGUIDString when none has been set; parsing throws on
    /// a malformed string.
    /// </summary>
    public Guid ItemGUID {
        get {
            if (itemGuid == Guid.Empty)
                return new Guid(ItemGUIDString);
            return itemGuid;
        }
        set { itemGuid = value; }
    }

    /// <summary>
    /// Fails fast for an object without a GUID string, then stores the parsed value.
    /// </summary>
    void Awake() {
        if (string.IsNullOrEmpty(ItemGUIDString))
        {
            throw new Exception("Generate GUID for prefab!");
        }

        ItemGUID = new Guid(ItemGUIDString);
    }
}

public static class ObjectExtenison {
    /// <summary>
    /// Returns null instead of throwing when o is not a T.
    /// </summary>
    public static T Cast<T>(this object o) where T : class {
        return o as T;
    }
}

public static class PrefabSearcher {
    /// <summary>
    /// Returns null for an unparsable string without logging, unlike the other string overloads.
    /// </summary>
    public static GameObject Search(IEnumerable<GameObject> list, string guid) {
        try {
            Guid userGuid = new Guid(guid);
            return Search(list, userGuid);
        }
        catch (Exception) {
            return null;
        }
    }

    /// <summary>
    /// Linear scan returning the first object whose GuidForObject matches; objects without one
    /// never match.
    /// </summary>
    public static GameObject Search(IEnumerable<GameObject> list, Guid guid) {
        foreach (var item in list) {
            if (IfGuidEquality(item, guid))
                return item;
        }
        return null;
    }

    /// <summary>
    /// The call inside binds to the generic Search&lt;T&gt; with T as Component.
    /// </summary>
    public static GameObject Search(IEnumerable<Component> list, string guid) {
        try {
            Guid userGuid = new Guid(guid);
            return Search(list, userGuid);
        }
        catch (Exception ex) {
            Debug.LogException(ex);
            return null;
        }
    }

    public static GameObject Search<T>(IEnumerable<T> list, string guid) where T : Component {
        try {
            Guid userGuid = new Guid(guid);
            return Search(list, userGuid);
        }
        catch (Exception ex) {
            Debug.LogException(ex);
            return null;
        }
    }

    public static GameObject Search<T>(IEnumerable<T> list, Guid guid) where T : Component {
        foreach (var item in list) {
            var component = item as Component;
            if (IfGuidEquality(component, guid))
                return component.gameObject;
        }
        return null;
    }


    private static bool IfGuidEquality(GameObject go, Guid g) {
        var script = go.GetComponent<GuidForObject>();
        return script && script.ItemGUID == g;
    }

    private static bool IfGuidEquality(Component co, Guid g) {
        return IfGuidEquality(co.gameObject, g);
    }
}

/// <summary>
/// Caches one sorted GUID-to-object map per list instance, holding the list through a weak
/// reference so it can still be collected.
/// </summary>
[Obsolete("Expremental, hash for lists")]
public static class ExPrefabSearcher
{
    static Dictionary<WeakReference, SortedDictionary<Guid, GameObject>> hash;

    static ExPrefabSearcher() {
        hash = new Dictionary<WeakReference, SortedDictionary<Guid, GameObject>>();
    }

    /// <summary>
    /// Answers from the cached map when a live entry points to this same list object (reference
    /// equality, not contents), so later changes to the list are not seen. Otherwise it drops other
    /// live entries, builds a map for this list and returns the first match found while building.
    /// Duplicate GUIDs in one list make SortedDictionary.Add throw.
    /// </summary>
    private static GameObject SearchInHash(IEnumerable<Component> list, Guid guid) {
        var refs = new List<WeakReference>(hash.Count);
        foreach (var pair in hash) {
            if (pair.Key.IsAlive) {
                if (pair.Key.Target == list)
                    return pair.Value.ContainsKey(guid) ? pair.Value[guid] : null;
                refs.Add(pair.Key);
            }
        }
        foreach (var weakReference in refs) {
            hash.Remove(weakReference);
        }

        var newWeakReference = new WeakReference(list);
        var newDictionary = new SortedDictionary<Guid, GameObject>();
        GameObject result = null;

        foreach (var obj in list) {
            var script = obj.GetComponent<GuidForObject>();
            if (script) {
                newDictionary.Add(script.ItemGUID, obj.gameObject);
                if (!result && script.ItemGUID == guid) {
                    result = obj.gameObject;
                }
            }
            else {
                Debug.Log("Cannot hash, no GUID on object " + obj.name);
            }
        }

        hash.Add(newWeakReference, newDictionary);
        return result;
    }

    /// <summary>
    /// Same as the Component overload, keyed on the GameObjects themselves.
    /// </summary>
    private static GameObject SearchInHash(IEnumerable<GameObject> list, Guid guid) {
        var refs = new List<WeakReference>(hash.Count);
        foreach (var pair in hash) {
            if (pair.Key.IsAlive) {
                if (pair.Key.Target == list)
                    return pair.Value.ContainsKey(guid) ? pair.Value[guid] : null;
                refs.Add(pair.Key);
            }
        }
        foreach (var weakReference in refs) {
            hash.Remove(weakReference);
        }

        var newWeakReference = new WeakReference(list);
        var newDictionary = new SortedDictionary<Guid, GameObject>();
        GameObject result = null;

        foreach (var obj in list) {
            var script = obj.GetComponent<GuidForObject>();
            if (script) {
                newDictionary.Add(script.ItemGUID, obj);
                if (!result && script.ItemGUID == guid) {
                    result = obj;
                }
            }
            else {
                Debug.Log("Cannot hash, no GUID on object " + obj.name);
            }
        }

        hash.Add(newWeakReference, newDictionary);
        return result;
    }


    public static GameObject Search(IEnumerable<GameObject> list, string guid)
    {
        try {
            Guid userGuid = new Guid(guid);
            return Search(list, userGuid);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return null;
        }
        
    }

    public static GameObject Search(IEnumerable<GameObject> list, Guid guid) {
        return SearchInHash(list, guid);
    }

    public static GameObject Search(IEnumerable<Component> list, string guid) {
        try {
            Guid userGuid = new Guid(guid);
            return Search(list, userGuid);
        }
        catch (Exception ex) {
            Debug.LogException(ex);
            return null;
        }
    }

    public static GameObject Search(IEnumerable<Component> list, Guid guid) {
        return SearchInHash(list, guid);
    }
}

public static class Shaker {
    /// <summary>
    /// Partial Fisher-Yates shuffle in place: slot i swaps with a random slot from i to the end, so
    /// after count steps the first count items are a uniform random pick. With 5 items and count 2,
    /// slot 0 swaps with one of 0-4 and slot 1 with one of 1-4.
    /// </summary>
    public static void Shake<T>(this IList<T> list, int count = int.MaxValue) where T : UnityEngine.Object {
        for (int i = 0; i < list.Count && i < count; i++) {
            int r = UnityEngine.Random.Range(i, list.Count);
            var pos = list[r];
            list[r] = list[i];
            list[i] = pos;
        }
    }
}

public abstract class Singleton<T> : EventBehaviour {
    /// <summary>
    /// Each closed type Singleton&lt;X&gt; has its own static Instance; nothing here assigns it.
    /// </summary>
    public static T Instance { get; set; }
}

public static class SpriteFlagsExt {
    /// <summary>
    /// True only when every bit of flag is set, while NoFlag is true only when none are, so for a
    /// two-bit flag with one bit set both return false.
    /// </summary>
    public static bool HasFlag(SpriteFlags value, SpriteFlags flag) {
        return (value & flag) == flag;
    }

    public static bool NoFlag(SpriteFlags value, SpriteFlags flag) {
        return (value & flag) == 0;
    }

    public static SpriteFlags SetFlag(SpriteFlags value, SpriteFlags flag) {
        return value | flag;
    }
}

public static class SpriteSearcher {
    /// <summary>
    /// Returns the first sprite with that name, searching the arrays in the given order, or null.
    /// </summary>
    public static Sprite SearchIn(string name, params IList<Sprite>[] arrays) {
        foreach (var array in arrays) {
            for (int i = 0; i < array.Count; i++) {
                if (array[i].name == name)
                    return array[i];
            }
        }

        return null;
    }
}

public static class TransformExtensions {
    /// <summary>
    /// Depth-first, checking the transform itself before its children in index order.
    /// </summary>
    public static Transform Search(this Transform target, string name) {
        if (target.name == name) return target;

        for (int i = 0; i < target.childCount; ++i) {
            Transform result = target.GetChild(i).Search(name);
            if (result != null)
                return result;
        }

        return null;
    }
}

public class Vector2Comparer : IComparer<Vector2> {
    /// <summary>
    /// Orders by x, then by y, with exact float comparison; if either x is NaN every test fails and
    /// 0 is returned.
    /// </summary>
    public int Compare(Vector2 x, Vector2 y) {
        if (x.x > y.x)
            return 1;
        if (x.x < y.x)
            return -1;
        if (x.x == y.x) {
            if (x.y > y.y)
                return 1;
            if (x.y < y.y)
                return -1;
            else
                return 0;
        }
        return 0;
    }
}

public static class XmlFileHelper {
    private static string TEMP_SUFFIX = "_temp";
    private static string OLD_SUFFIX = "_old";

    public static void SaveToFile(string filename, System.Xml.Linq.XDocument xdoc) {
    }

    public static System.Xml.Linq.XDocument LoadFromFileIfExists(string filename) {

        return null;
    }
}
