/*
 * Debug panel, toggled with F4, that sends filler network messages at a configurable rate. Three
 * SendingContainer sliders set the payload size in bytes, the frame interval between bursts and
 * the number of messages per burst. Each container formats its slider value into a label through a
 * function given to Init during OnAwake. While the panel is active, Update counts frames down and,
 * each time the countdown expires, sends a burst of DummyDataMessages to all other clients.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZS_DummyDataUI : Singleton<ZS_DummyDataUI>
{
    [Serializable]
    public class SendingContainer
    {
        public Text     valueText;
        public Slider   valueSlider;

        [SerializeField]
        private int     initValue;

        public int Value
        {
            get
            {
                return Mathf.RoundToInt(valueSlider.value);
            }
        }

        private int currentVal;
        private Func<int, string> process;

        /// <summary>
        /// Writes initValue to both the label and the slider, then subscribes SliderUpdated.
        /// Calling Init a second time would add a second listener.
        /// </summary>
        public void Init(Func<int, string> process)
        {
            this.process = process;

            this.valueText.text = process(initValue);
            this.valueSlider.value = this.currentVal = initValue;

            this.valueSlider.onValueChanged.AddListener(SliderUpdated);
        }

        private void SliderUpdated(float value)
        {
            int newVal = Mathf.RoundToInt(value);
            // Only a change in the rounded integer rewrites the label, so dragging from 3.2 to 3.4
            // leaves the text as it is.
            if (newVal != currentVal)
            {
                currentVal = newVal;
                valueText.text = process(newVal);
            }
        }
    }

    [SerializeField]
    private RectTransform   parent;

    [SerializeField]
    private SendingContainer    dataSize;
    [SerializeField]
    private SendingContainer    everyXFrame;
    [SerializeField]
    private SendingContainer    xTimesAFrame;

    private int     framesUntilNextSend;

    protected override void OnAwake()
    {
        base.OnAwake();

        this.dataSize.Init(DataSizeProcess);
        this.everyXFrame.Init(EveryXFrameProcess);
        this.xTimesAFrame.Init(XTimesAFrameProcess);
    }

    /// <summary>
    /// For example, 512 gives "512B", while 1536 gives 1536 / 1024 = 1.5, shown as "1.50KB".
    /// </summary>
    private static string DataSizeProcess(int val)
    {
        if (val < 1024)
        {
            return $"{val}B";
        }

        float kb = val / 1024.0f;

        return $"{kb:N2}KB";
    }
    private static string EveryXFrameProcess(int val)
    {
        return $"{val} frames";
    }
    private static string XTimesAFrameProcess(int val)
    {
        return $"{val} times";
    }

    public void Update()
    {
        if(ZS_Input.GetKeyDown(InputCode.F4))
        {
            parent.gameObject.SetActive( !parent.gameObject.activeSelf );
        }

        if(parent.gameObject.activeSelf == true)
        {
            // The check uses the value before the decrement. With everyXFrame at 3 and the counter
            // at 0, a burst is sent and the counter becomes -1 + 3 = 2. The next frames read 2, 1
            // and then 0, so the next burst goes out three frames later. A value of 0 sends every
            // frame and pushes the counter further negative each time, so switching to a larger
            // value afterwards keeps sending every frame until the counter climbs back above 0.
            if(this.framesUntilNextSend-- <= 0)
            {
                this.framesUntilNextSend += this.everyXFrame.Value;

                // A size of 0 skips the burst, but the countdown above has already been rearmed.
                if(this.dataSize.Value > 0)
                {
                    for(int i = 0; i < this.xTimesAFrame.Value; ++i)
                    {
                        // A separate pooled message is taken for each send in the burst.
                        DummyDataMessage message = ObjectPoolingSystem.GetInstance<DummyDataMessage>();
                        message.Set(this.dataSize.Value);

                        PlatformIntegrationBase.Networking.SendMessage(PlatformIntegration_Networking.ESendTo.AllOtherClients, message, EMessageReliability.Reliable);
                    }
                }
            }
        }
    }

    public class DummyDataMessage : GameMessage
    {
        private int byteCount;

        public DummyDataMessage() : base(EGameMessages.DummyData) { }

        public void Set(int byteCount)
        {
            this.byteCount = byteCount;
        }

        /// <summary>
        /// The count is serialized before the filler, so the loop runs as many times as the
        /// serialized count. Each filler value comes from temp, which starts at 0, so the payload
        /// grows by one serialized byte per counted unit.
        /// </summary>
        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            parser.Serialize(ref this.byteCount, "byteCount");

            byte temp = 0;
            for(int i = 0; i < this.byteCount; ++i)
            {
                parser.Serialize(ref temp, "dummyVal");
            }
        }
    }

    internal void DataReceived(PlatformIntegration_Networking.NetworkDataBuffer buffer)
    {
    }
}
