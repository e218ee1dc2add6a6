/*
 * Keeps an on-screen list of short task lines, each an instance of an animated prefab under one
 * parent. Add creates a line, plays its enter clip, places it in the list by priority and returns
 * a handle whose SetText and Dismiss drive that line. Dismissing plays the exit clip and marks the
 * line inactive. Update later destroys inactive lines whose animation has stopped, recomputes each
 * active line's target height from its rank and slides every line toward its target.
 */
using System.Collections.Generic;

public class ZS_UITaskListManager : ZS_MonoBehaviour
{
    [UnityEngine.SerializeField]
    private UnityEngine.Animation prefab;
    [UnityEngine.SerializeField]
    private UnityEngine.RectTransform parent;

    [UnityEngine.SerializeField]
    private float spacing;
    [UnityEngine.SerializeField]
    private float speedY;

    [UnityEngine.SerializeField]
    private UnityEngine.AnimationClip enterClip;
    [UnityEngine.SerializeField]
    private UnityEngine.AnimationClip exitClip;
    
    private const string kEnterTag = "enter";
    private const string kExitTag = "exit";

    /// <summary>
    /// Per-line state. active turns false once the exit clip starts, and priority decides where the
    /// line sits in textList.
    /// </summary>
    [System.Serializable]
    private class TextContainer
    {
        public UnityEngine.RectTransform rect;
        public UnityEngine.Animation animation;
        public UnityEngine.UI.Text text;
        public float targetY;

        public bool active;
        public int priority;
    }
    private List<TextContainer> textList = new List<TextContainer>();

    protected new void Awake()
    {
        // Hides the template, so only the copies that Add activates are shown.
        this.prefab.gameObject.SetActive(false);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected new void Update()
    {
        int count = 0;
        for (int i = 0; i < this.textList.Count; ++i)
        {
            if (this.textList[i].active)
            {
                // Rank counts only the active lines above this one. With a text height of 30 and
                // spacing of 5, the third active line (count 2) targets -30*2 + 5*2 = -50.
                this.textList[i].targetY =
                    -this.textList[i].text.rectTransform.sizeDelta.y * count +
                    this.spacing * count;
            }
            else if (!this.textList[i].active && !this.textList[i].animation.isPlaying)
            {
                // A line is removed only after its exit clip has finished playing. The index steps
                // back so the entry that shifts into this slot is not skipped.
                Destroy(this.textList[i].rect.gameObject);
                this.textList.RemoveAt(i);
                --i;
                continue;//NOTE: Don't increment count as we have removed an item
            }

            if (this.textList[i].active)
            {
                ++count;
            }
        }

        // Lines move at most speedY units per second. When the remaining distance is smaller than
        // one step, the line snaps to its target, so it never overshoots.
        float speed = this.speedY * UnityEngine.Time.deltaTime;
        foreach (TextContainer container in this.textList)
        {
            UnityEngine.Vector2 anchoredPosition = container.rect.anchoredPosition;
            float diff = container.targetY - anchoredPosition.y;
            float length = UnityEngine.Mathf.Abs(diff);
            if (length > 0.0f)
            {
                if (length < speed)
                {
                    anchoredPosition.y = container.targetY;
                }
                else
                {
                    anchoredPosition.y += speed * UnityEngine.Mathf.Sign(diff);
                }
                container.rect.anchoredPosition = anchoredPosition;
            }
        }
    }

    public ZS_IUITaskListCallback Add(int priority = 0)
    {
        TextContainer container = new TextContainer();

        container.animation = UnityEngine.Object.Instantiate(this.prefab, this.parent);
        container.text = container.animation.GetComponentInChildren<UnityEngine.UI.Text>(true);
        container.rect = container.animation.transform as UnityEngine.RectTransform;

        container.priority = priority;
        container.animation.gameObject.SetActive(true);
        container.animation.AddClip(this.enterClip, kEnterTag);
        container.animation.AddClip(this.exitClip, kExitTag);
        container.animation.Play(kEnterTag);

        int count = 0;
        container.active = true;

        bool added = false;
        // The new line goes before the first line with a strictly greater priority, so lower
        // values sit higher and equal priorities keep their arrival order. count collects the
        // active lines placed above it.
        for (int i = 0; i < this.textList.Count; ++i)
        {
            if (this.textList[i].priority > container.priority)
            {
                this.textList.Insert(i, container);
                added = true;
                break;
            }
            else if (this.textList[i].active)
            { 
                ++count;
            }
        }
        if (!added)
        {
            this.textList.Add(container);
        }
        
        // The new line starts directly at its slot, using the same formula as Update. Lines below
        // it get new targets on the next Update and slide down.
        container.rect.anchoredPosition = new UnityEngine.Vector2(
            0.0f,
            -container.text.rectTransform.sizeDelta.y * count
            + this.spacing * count);

        return new TaskListCallback(this, container);
    }

    private class TaskListCallback : ZS_IUITaskListCallback
    {
        private ZS_UITaskListManager manager;
        private TextContainer textContainer;

        public TaskListCallback(ZS_UITaskListManager manager, TextContainer textContainer)
        {
            this.manager = manager;
            this.textContainer = textContainer;
        }

        void ZS_IUITaskListCallback.Dismiss()
        {
            this.manager.RemoveContainer(this.textContainer);
        }

        void ZS_IUITaskListCallback.SetText(string textString)
        {
            this.textContainer.text.text = "•" + textString;
        }
    }

    [UnityEngine.ContextMenu("Remove")]
    public void Remove(int index = 0)
    {
        for (int i = 0; i < textList.Count; i++)
        {
            if(textList[i].active)
            {
                // index counts only active lines. With index 1, the first active line brings it to
                // 0 and the second to -1, so the second one is removed.
                if((--index) < 0)
                {
                    RemoveContainer(textList[i]);
                    return;
                }
            }
        }
    }

    private void RemoveContainer(TextContainer textContainer)
    {
        textContainer.animation.Play(kExitTag);
        textContainer.active = false;
    }
}
