// Stand-in for the Unity engine's Dropdown, written from the game's calls. Show copies the template (through the
// overridable CreateDropdownList) as "Dropdown List" beside it, with a Canvas (overrideSorting on), a
// GraphicRaycaster and a CanvasGroup, and adds one copy of the template's item (the first Toggle under the template)
// per option after it, so the item template stays the first child; clicking an item's Toggle selects that option and
// hides the list. Differences from the engine: the list shows and hides at once (no fade), and there is no blocker
// that closes the list on a click elsewhere.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }

            public OptionData(string text) { this.text = text; }

            public OptionData(Sprite image) { this.image = image; }

            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

            public string text { get; set; }

            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        private List<OptionData> optionsField = new List<OptionData>();
        private int valueField;
        [NonSerialized] private GameObject listObject;

        /// <summary>The inactive object copied to make the list; it holds an item with a Toggle.</summary>
        public RectTransform template { get; set; }

        public Text captionText { get; set; }

        public Image captionImage { get; set; }

        /// <summary>The label inside the template's item.</summary>
        public Text itemText { get; set; }

        /// <summary>The image inside the template's item.</summary>
        public Image itemImage { get; set; }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options
        {
            get { return optionsField; }
            set { optionsField = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        /// <summary>The chosen option's index; a new one shows in the caption and tells onValueChanged.</summary>
        public int value
        {
            get { return valueField; }
            set
            {
                if (value == valueField || optionsField.Count == 0) return;
                valueField = Math.Max(0, Math.Min(optionsField.Count - 1, value));
                RefreshShownValue();
                onValueChanged.Invoke(valueField);
            }
        }

        protected override void Awake()
        {
            if (captionImage != null) captionImage.enabled = captionImage.sprite != null;
            if (template != null) template.gameObject.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        protected override void OnDisable()
        {
            DestroyList();
            base.OnDisable();
        }

        public void RefreshShownValue()
        {
            OptionData data = valueField >= 0 && valueField < optionsField.Count ? optionsField[valueField] : null;
            if (captionText != null) captionText.text = data != null && data.text != null ? data.text : "";
            if (captionImage != null)
            {
                captionImage.sprite = data != null ? data.image : null;
                captionImage.enabled = captionImage.sprite != null;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || listObject != null) return;
            if (template == null)
            {
                Debug.LogError("The dropdown template is not assigned. The template needs to be assigned and must have a child GameObject with a Toggle component serving as the item.", this);
                return;
            }
            template.gameObject.SetActive(true);
            Toggle templateItem = template.GetComponentInChildren<Toggle>();
            if (templateItem == null || templateItem.transform == template)
            {
                template.gameObject.SetActive(false);
                Debug.LogError("The dropdown template is not valid. The template must have a child GameObject with a Toggle component serving as the item.", template);
                return;
            }
            string itemPath = PathBelow(template, templateItem.transform);
            string labelPath = itemText != null ? PathBelow(templateItem.transform, itemText.transform) : null;
            string imagePath = itemImage != null ? PathBelow(templateItem.transform, itemImage.transform) : null;

            listObject = CreateDropdownList(template.gameObject);
            listObject.name = "Dropdown List";
            listObject.SetActive(true);
            listObject.transform.SetParent(template.transform.parent, false);
            var listCanvas = listObject.GetComponent<Canvas>() ?? listObject.AddComponent<Canvas>();
            listCanvas.overrideSorting = true;
            if (listObject.GetComponent<GraphicRaycaster>() == null) listObject.AddComponent<GraphicRaycaster>();
            var group = listObject.GetComponent<CanvasGroup>() ?? listObject.AddComponent<CanvasGroup>();

            Transform itemTransform = listObject.transform.Find(itemPath);
            Toggle itemTemplate = itemTransform != null ? itemTransform.GetComponent<Toggle>() : null;
            if (itemTemplate != null)
            {
                for (int i = 0; i < optionsField.Count; i++)
                {
                    OptionData data = optionsField[i];
                    GameObject item = Instantiate(itemTemplate.gameObject);
                    item.transform.SetParent(itemTemplate.transform.parent, false);
                    item.SetActive(true);
                    item.name = "Item " + i + (data.text != null ? ": " + data.text : "");
                    Transform label = labelPath != null ? item.transform.Find(labelPath) : null;
                    Text labelText = label != null ? label.GetComponent<Text>() : null;
                    if (labelText != null) labelText.text = data.text ?? "";
                    Transform picture = imagePath != null ? item.transform.Find(imagePath) : null;
                    Image pictureImage = picture != null ? picture.GetComponent<Image>() : null;
                    if (pictureImage != null)
                    {
                        pictureImage.sprite = data.image;
                        pictureImage.enabled = data.image != null;
                    }
                    Toggle toggle = item.GetComponent<Toggle>();
                    toggle.isOn = valueField == i;
                    toggle.onValueChanged.AddListener(x => OnSelectItem(toggle));
                }
                itemTemplate.gameObject.SetActive(false);
            }
            group.alpha = 1f;
            template.gameObject.SetActive(false);
        }

        public void Hide() { DestroyList(); }

        protected virtual GameObject CreateDropdownList(GameObject template) { return Instantiate(template); }

        private void DestroyList()
        {
            if (listObject != null) Destroy(listObject);
            listObject = null;
        }

        // The item's place among its siblings, less one for the item template before them, is the option chosen.
        private void OnSelectItem(Toggle toggle)
        {
            if (!toggle.isOn) toggle.isOn = true;
            Transform tr = toggle.transform;
            Transform parent = tr.parent;
            int selected = -1;
            for (int i = 0; parent != null && i < parent.childCount; i++)
                if (parent.GetChild(i) == tr) { selected = i - 1; break; }
            if (selected < 0) return;
            value = selected;
            Hide();
        }

        private static string PathBelow(Transform root, Transform t)
        {
            string path = null;
            for (; t != null && t != root; t = t.parent) path = path == null ? t.name : t.name + "/" + path;
            return t == root ? path : null;
        }
    }
}
