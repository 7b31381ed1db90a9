/*
 * Wraps an ActiveX ink control so Windows Forms code can host it as an AxHost and use its
 * properties, methods and events as ordinary .NET members. The base class builds the COM object
 * from the CLSID, then calls AttachInterfaces to cast it into the ocx field and CreateSink to join
 * the three events to it. Every property and method checks ocx and forwards to it, converting
 * between System.Drawing.Color and OLE colors where needed. BackColor and Enabled fall back to the
 * inherited values while there is no usable control; every other member throws
 * InvalidActiveXStateException. Subscribers are stored in three delegate fields that the internal
 * Raise methods invoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace AxInkToolNXLib
{
	/// <summary>
	/// DefaultEvent makes the designer wire evReplayEnd when the control is double-clicked,
	/// DesignTimeVisible lets it appear on design surfaces, and ClsidAttribute ties this wrapper
	/// type to the same CLSID that the constructor passes to AxHost.
	/// </summary>
	[DefaultEvent("evReplayEnd")]
	[DesignTimeVisible(true)]
	[AxHost.ClsidAttribute("{2c205e0f-1a0d-42f9-8b5a-1915e2a03f51}")]
	public class AxInkToolNX : System.Windows.Forms.AxHost
	{
		/// <summary>
		/// Typed view of the hosted COM object; it stays null until AttachInterfaces casts GetOcx()
		/// successfully, and every member tests it before use.
		/// </summary>
		private InkToolNXLib._DInkToolNX ocx;
		/// <summary>
		/// Sink object given to the connection point in CreateSink; the field keeps a reference to
		/// it while the wrapper lives.
		/// </summary>
		private AxInkToolNXEventMulticaster eventMulticaster;
		/// <summary>
		/// Connection token from CreateSink; DetachSink disconnects through it, and it stays null
		/// if CreateSink failed before assigning it.
		/// </summary>
		private AxHost.ConnectionPointCookie cookie;
		/// <summary>
		/// Backing delegates for the three events; each is null while it has no subscribers and
		/// holds a combined invocation list otherwise.
		/// </summary>
		private EventHandler evReplayEndEvent;
		private EventHandler OnPenDownEvent;
		private EventHandler OnPenUpEvent;

		/// <summary>
		/// Custom accessors replace the field-like event so that adding and removing handlers is
		/// lock-free and atomic against other threads doing the same.
		/// </summary>
		public event EventHandler evReplayEnd
        {
            add
            {
                EventHandler eventHandler;
                EventHandler eventHandler2 = this.evReplayEndEvent;
                do
                {
                    eventHandler = eventHandler2;
                    EventHandler handler2 = (EventHandler)Delegate.Combine(eventHandler, value);
                    // CompareExchange only stores handler2 if the field still equals the snapshot,
                    // and it returns what it found; e.g. snapshot A, another thread adds C first
                    // so the field is A+C, the call returns A+C, and the loop retries to build
                    // A+C+B.
                    eventHandler2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.evReplayEndEvent, handler2, eventHandler);
                }
                while (eventHandler2 != eventHandler);
            }
            // Delegate.Remove takes out the last matching occurrence of value; if value is absent
            // the list comes back unchanged, and removing the only handler yields null, so the
            // Raise method then does nothing.
            remove
            {
                EventHandler eventHandler;
                EventHandler eventHandler2 = this.evReplayEndEvent;
                do
                {
                    eventHandler = eventHandler2;
                    EventHandler handler2 = (EventHandler)Delegate.Remove(eventHandler, value);
                    eventHandler2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.evReplayEndEvent, handler2, eventHandler);
                }
                while (eventHandler2 != eventHandler);
            }
        }

		/// <summary>
		/// Same lock-free scheme as evReplayEnd, but in the add accessor the two locals swap roles:
		/// eventHandler2 holds the snapshot and eventHandler holds what CompareExchange found.
		/// </summary>
		public event EventHandler OnPenDown
        {
            add
            {
                EventHandler eventHandler = OnPenDownEvent;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    // Delegate.Combine(null, value) returns value itself, so the first subscriber
                    // becomes the whole list; the loop ends once the value found equals the
                    // snapshot, meaning the store took place.
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.OnPenDownEvent, (EventHandler)Delegate.Combine(eventHandler2, value), eventHandler2);
                } while (eventHandler != eventHandler2);
            }
            // Removal mirrors evReplayEnd: it retries until no other thread changed OnPenDownEvent
            // between the snapshot read and the exchange.
            remove
            {
                EventHandler eventHandler;
                EventHandler eventHandler2 = this.OnPenDownEvent;
                do
                {
                    eventHandler = eventHandler2;
                    EventHandler handler2 = (EventHandler)Delegate.Remove(eventHandler, value);
                    eventHandler2 = System.Threading.Interlocked.CompareExchange(ref this.OnPenDownEvent, handler2, eventHandler);
                }
                while (eventHandler2 != eventHandler);
            }
        }

		/// <summary>
		/// Third event with the same add and remove loops as OnPenDown, kept on its own field so
		/// pen-up subscribers are independent of pen-down ones.
		/// </summary>
		public event EventHandler OnPenUp
        {
            add
            {
                EventHandler eventHandler = OnPenUpEvent;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.OnPenUpEvent, (EventHandler)Delegate.Combine(eventHandler2, value), eventHandler2);
                } while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler;
                EventHandler eventHandler2 = this.OnPenUpEvent;
                do
                {
                    eventHandler = eventHandler2;
                    EventHandler handler2 = (EventHandler)Delegate.Remove(eventHandler, value);
                    eventHandler2 = System.Threading.Interlocked.CompareExchange(ref this.OnPenUpEvent, handler2, eventHandler);
                }
                while (eventHandler2 != eventHandler);
            }
        }

		/// <summary>
		/// The CLSID string tells AxHost which COM class to create; the instance does not exist yet
		/// here, so ocx is still null after construction.
		/// </summary>
		public AxInkToolNX() : base("2c205e0f-1a0d-42f9-8b5a-1915e2a03f51")
        {
        }

		/// <summary>
		/// Negative DispIds are OLE stock property identifiers. Unlike BackColor and Enabled, this
		/// property has no fallback, so reading or writing it before AttachInterfaces succeeds
		/// throws InvalidActiveXStateException naming the property and the kind of access.
		/// </summary>
		[DispId(-520)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short Appearance
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Appearance", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.Appearance;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Appearance", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.Appearance = value;
			}
		}

		/// <summary>
		/// Overrides the inherited color so the designer and code see the control's own value once
		/// it exists. ComAliasName records that the COM side stores the color as an unsigned 32-bit
		/// OLE color.
		/// </summary>
		[DispId(-501)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ComAliasName("System.UInt32")]
		public override Color BackColor
		{
			get
			{
				// PropsValid is AxHost's test that the hosted control is in a state where its
				// properties can be read; until then the base value is returned instead of
				// throwing.
				if (((ocx == null) || !PropsValid()))
				{
					return base.BackColor;
				}
				return GetColorFromOleColor(ocx.BackColor);
			}
			set
			{
				// The base value is set first and always, so a color assigned before the COM
				// object exists is kept there; afterwards each set goes to both, e.g. setting
				// Color.Red writes base.BackColor and then the converted OLE value into the
				// control.
				base.BackColor = value;
				if (ocx != null)
				{
					ocx.BackColor = GetOleColorFromColor(value);
				}
			}
		}

		/// <summary>
		/// Passed through as a short with no translation; like Appearance it throws when ocx is
		/// null.
		/// </summary>
		[DispId(-504)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short BorderStyle
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("BorderStyle", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.BorderStyle;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("BorderStyle", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.BorderStyle = value;
			}
		}

		/// <summary>
		/// Same pattern as BackColor: reads fall back to base.Enabled until the control exists and
		/// PropsValid is true, and writes always update base before forwarding.
		/// </summary>
		[DispId(-514)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public override bool Enabled
		{
			get
			{
				if (((ocx == null) || !PropsValid()))
				{
					return base.Enabled;
				}
				return ocx.Enabled;
			}
			set
			{
				// Setting the base first keeps the Windows Forms enabled state in step with the
				// COM control and lets the value take effect even when ocx is still null.
				base.Enabled = value;
				if (ocx != null)
				{
					ocx.Enabled = value;
				}
			}
		}

		/// <summary>
		/// Converts on both paths: GetOleColorFromColor turns the Color into the OLE value written
		/// to the control, and GetColorFromOleColor turns the stored value back into a Color on
		/// read.
		/// </summary>
		[DispId(4586)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ComAliasName("System.UInt32")]
		public virtual Color InkColor
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InkColor", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return GetColorFromOleColor(ocx.InkColor);
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InkColor", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InkColor = GetOleColorFromColor(value);
			}
		}

        /// <summary>
        /// Kept as a separate short rather than the Color's alpha channel, so the wrapper passes it
        /// through unchanged; this file does no range check on it.
        /// </summary>
        [DispId(4587)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short InkColorAlpha
        {
            get
            {
                if (ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("InkColorAlpha", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.InkColorAlpha;
            }
            set
            {
                if (ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("InkColorAlpha", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.InkColorAlpha = value;
            }
        }

		/// <summary>
		/// Short flag forwarded as given; no conversion or validation happens on this side.
		/// </summary>
		[DispId(4588)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short ShowBackImage
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ShowBackImage", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.ShowBackImage;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ShowBackImage", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.ShowBackImage = value;
			}
		}

		/// <summary>
		/// Forwards only to the COM property of this name; it does not read or change the inherited
		/// Visible property.
		/// </summary>
		[DispId(4589)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short Visibled
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Visibled", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.Visibled;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Visibled", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.Visibled = value;
			}
		}

		/// <summary>
		/// Short value forwarded to the control unchanged; it throws InvalidActiveXStateException
		/// rather than caching when ocx is null.
		/// </summary>
		[DispId(4590)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short UsePenPressure
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("UsePenPressure", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.UsePenPressure;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("UsePenPressure", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.UsePenPressure = value;
			}
		}

		/// <summary>
		/// PenWidth, PenWidthMin and PenWidthMax are forwarded independently as given; this wrapper
		/// applies no range or ordering check between them.
		/// </summary>
		[DispId(4591)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short PenWidth
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PenWidth", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.PenWidth;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PenWidth", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.PenWidth = value;
			}
		}

		[DispId(4592)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short PenWidthMin
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PenWidthMin", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.PenWidthMin;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PenWidthMin", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.PenWidthMin = value;
			}
		}

		[DispId(4593)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short PenWidthMax
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PenWidthMax", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.PenWidthMax;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PenWidthMax", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.PenWidthMax = value;
			}
		}

		/// <summary>
		/// Short selector forwarded unchanged; any meaning of its values is decided by the COM
		/// control, not here.
		/// </summary>
		[DispId(4594)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short PenKind
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PenKind", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.PenKind;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PenKind", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.PenKind = value;
			}
		}

		/// <summary>
		/// Short flag forwarded unchanged to the control.
		/// </summary>
		[DispId(4595)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short Spline
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Spline", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.Spline;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Spline", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.Spline = value;
			}
		}

		/// <summary>
		/// Short flag forwarded unchanged to the control.
		/// </summary>
		[DispId(4596)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short PacketEnable
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PacketEnable", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.PacketEnable;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PacketEnable", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.PacketEnable = value;
			}
		}

		/// <summary>
		/// Unlike most properties this one is a float and crosses the COM boundary as one, so
		/// fractional values reach the control intact.
		/// </summary>
		[DispId(4597)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual float ScaleW
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ScaleW", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.ScaleW;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ScaleW", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.ScaleW = value;
			}
		}

		/// <summary>
		/// Float counterpart to ScaleW, forwarded the same way.
		/// </summary>
		[DispId(4598)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual float ScaleH
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ScaleH", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.ScaleH;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ScaleH", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.ScaleH = value;
			}
		}

		/// <summary>
		/// Int value forwarded unchanged; OffsetX and OffsetY are separate calls, so a caller
		/// moving both makes two COM calls.
		/// </summary>
		[DispId(4610)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int OffsetX
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("OffsetX", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.OffsetX;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("OffsetX", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.OffsetX = value;
			}
		}

		/// <summary>
		/// Int counterpart to OffsetX, forwarded the same way.
		/// </summary>
		[DispId(4611)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int OffsetY
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("OffsetY", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.OffsetY;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("OffsetY", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.OffsetY = value;
			}
		}

		/// <summary>
		/// Short count forwarded unchanged; the wrapper itself never retries anything.
		/// </summary>
		[DispId(4612)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short InitRetryNum
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitRetryNum", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.InitRetryNum;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitRetryNum", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InitRetryNum = value;
			}
		}

		/// <summary>
		/// Short value forwarded unchanged; no unit conversion happens in this file.
		/// </summary>
		[DispId(4613)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short InitRetryInterval
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitRetryInterval", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.InitRetryInterval;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitRetryInterval", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InitRetryInterval = value;
			}
		}

		/// <summary>
		/// Short flag forwarded unchanged to the control.
		/// </summary>
		[DispId(4614)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short ShowCursor
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ShowCursor", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.ShowCursor;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ShowCursor", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.ShowCursor = value;
			}
		}

		/// <summary>
		/// Writable as well as readable here; both directions go straight to the COM property.
		/// </summary>
		[DispId(4615)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short TabletStatus
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("TabletStatus", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.TabletStatus;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("TabletStatus", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.TabletStatus = value;
			}
		}

		/// <summary>
		/// Color converted to and from the OLE form exactly as InkColor is; it throws rather than
		/// falling back when ocx is null.
		/// </summary>
		[DispId(4619)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ComAliasName("System.UInt32")]
		public virtual Color InitFailedBackColor
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedBackColor", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return GetColorFromOleColor(ocx.InitFailedBackColor);
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedBackColor", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InitFailedBackColor = GetOleColorFromColor(value);
			}
		}

		/// <summary>
		/// Same Color conversion as InitFailedBackColor, applied to the text color.
		/// </summary>
		[DispId(4620)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ComAliasName("System.UInt32")]
		public virtual Color InitFailedTextColor
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedTextColor", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return GetColorFromOleColor(ocx.InitFailedTextColor);
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedTextColor", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InitFailedTextColor = GetOleColorFromColor(value);
			}
		}

        /// <summary>
        /// Separate short forwarded unchanged, alongside the Color-typed text color.
        /// </summary>
        [DispId(4621)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short InitFailedTextColorAlpha
        {
            get
            {
                if (ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("InitFailedTextColorAlpha", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.InitFailedTextColorAlpha;
            }
            set
            {
                if (ocx == null) {
                    throw new AxHost.InvalidActiveXStateException("InitFailedTextColorAlpha", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.InitFailedTextColorAlpha = value;
            }
        }

		/// <summary>
		/// String passed straight through; this file does no null or empty check before the COM
		/// call.
		/// </summary>
		[DispId(4622)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string InitFailedText
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedText", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.InitFailedText;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedText", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InitFailedText = value;
			}
		}

		/// <summary>
		/// String forwarded unchanged; the wrapper does not check that the name matches an
		/// installed font.
		/// </summary>
		[DispId(4623)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string InitFailedTextFontFamily
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedTextFontFamily", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.InitFailedTextFontFamily;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedTextFontFamily", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InitFailedTextFontFamily = value;
			}
		}

		/// <summary>
		/// Short forwarded unchanged to the control.
		/// </summary>
		[DispId(4624)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short InitFailedTextFontSize
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedTextFontSize", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.InitFailedTextFontSize;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedTextFontSize", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InitFailedTextFontSize = value;
			}
		}

		/// <summary>
		/// Int coordinate forwarded unchanged; Left and Top are set by separate calls.
		/// </summary>
		[DispId(4625)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int InitFailedTextAreaLeft
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedTextAreaLeft", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.InitFailedTextAreaLeft;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedTextAreaLeft", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InitFailedTextAreaLeft = value;
			}
		}

		/// <summary>
		/// Int coordinate forwarded unchanged, the counterpart to InitFailedTextAreaLeft.
		/// </summary>
		[DispId(4626)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int InitFailedTextAreaTop
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedTextAreaTop", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.InitFailedTextAreaTop;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitFailedTextAreaTop", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InitFailedTextAreaTop = value;
			}
		}

		/// <summary>
		/// Short flag forwarded unchanged to the control.
		/// </summary>
		[DispId(4627)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short InitRetryByClick
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitRetryByClick", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.InitRetryByClick;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InitRetryByClick", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.InitRetryByClick = value;
			}
		}
		/// <summary>
		/// Methods follow one pattern: a null ocx throws InvalidActiveXStateException with
		/// MethodInvoke, otherwise arguments and the result pass through unchanged. This one
		/// returns the control's string result and forwards ltime as given.
		/// </summary>
		public virtual string SaveImageTextTifG4AtTime(int resolution, int withBackground, string ltime)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveImageTextTifG4AtTime", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SaveImageTextTifG4AtTime(resolution, withBackground, ltime);
		}
		/// <summary>
		/// The float and four int arguments are forwarded in order and the int result returned as
		/// is; this file does not interpret that result.
		/// </summary>
		public virtual int DoAdjust(float maxScale, int maginLeft, int maginTop, int maginRight, int maginBottom)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("DoAdjust", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.DoAdjust(maxScale, maginLeft, maginTop, maginRight, maginBottom);
		}
		/// <summary>
		/// Void pass-through; any failure inside the control surfaces only as a COM exception,
		/// since nothing is returned.
		/// </summary>
		public virtual void CancleAdjust()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("CancleAdjust", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.CancleAdjust();
		}
		/// <summary>
		/// Returns the control's int result unchanged; this file does not check it or open anything
		/// else.
		/// </summary>
		public virtual int OpenTablet()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OpenTablet", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.OpenTablet();
		}
		/// <summary>
		/// Void pass-through to the control.
		/// </summary>
		public virtual void CloseTablet()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("CloseTablet", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.CloseTablet();
		}
		/// <summary>
		/// Takes the handle as uint and forwards it unchanged; the short result is returned as is.
		/// </summary>
		public virtual short SetNotifyInitFinished(uint hwnd)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SetNotifyInitFinished", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SetNotifyInitFinished(hwnd);
		}
		/// <summary>
		/// Returns the control's string unchanged.
		/// </summary>
		public virtual string GetVersion()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GetVersion", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.GetVersion();
		}
		/// <summary>
		/// Forwards the call and returns the control's int result without interpreting it.
		/// </summary>
		public virtual int ClearInk()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("ClearInk", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.ClearInk();
		}
		/// <summary>
		/// Count is read from the control on every call; nothing is cached in the wrapper.
		/// </summary>
		public virtual int GetStrokeCount()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GetStrokeCount", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.GetStrokeCount();
		}
		/// <summary>
		/// Int result returned unchanged.
		/// </summary>
		public virtual int ClearBackImage()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("ClearBackImage", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.ClearBackImage();
		}
		/// <summary>
		/// The file name goes to the control unchanged; path checks and file errors are left to the
		/// COM side.
		/// </summary>
		public virtual int SaveInkFile(string fileName)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveInkFile", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SaveInkFile(fileName);
		}
		/// <summary>
		/// Counterpart to SaveInkFile; the file name is forwarded unchanged and the int result
		/// returned.
		/// </summary>
		public virtual int LoadInkFile(string fileName)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("LoadInkFile", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.LoadInkFile(fileName);
		}
		/// <summary>
		/// Returns the control's string result unchanged, the text-based counterpart to
		/// SaveInkFile.
		/// </summary>
		public virtual string SaveInkText()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveInkText", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SaveInkText();
		}
		/// <summary>
		/// Forwards the text unchanged and returns the control's int result.
		/// </summary>
		public virtual int LoadInkText(string text)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("LoadInkText", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.LoadInkText(text);
		}
		/// <summary>
		/// File name forwarded unchanged; int result returned.
		/// </summary>
		public virtual int LoadBackImageFile(string fileName)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("LoadBackImageFile", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.LoadBackImageFile(fileName);
		}
		/// <summary>
		/// Text forwarded unchanged; int result returned.
		/// </summary>
		public virtual int LoadBackImageText(string text)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("LoadBackImageText", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.LoadBackImageText(text);
		}
		/// <summary>
		/// All four arguments, including the int imageType and withBackImage values, go to the
		/// control as given.
		/// </summary>
		public virtual int SaveImageFile(string fileName, int imageType, int resolution, int withBackImage)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveImageFile", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SaveImageFile(fileName, imageType, resolution, withBackImage);
		}
		/// <summary>
		/// Same arguments as SaveImageFile minus the file name, returning a string from the
		/// control.
		/// </summary>
		public virtual string SaveImageText(int imageType, int resolution, int withBackImage)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveImageText", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SaveImageText(imageType, resolution, withBackImage);
		}
		/// <summary>
		/// Short result returned unchanged.
		/// </summary>
		public virtual short GetSaveImageFlag()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GetSaveImageFlag", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.GetSaveImageFlag();
		}
		/// <summary>
		/// Void pass-through to the control.
		/// </summary>
		public virtual void ClearLastInk()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("ClearLastInk", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.ClearLastInk();
		}
		/// <summary>
		/// Int result returned unchanged.
		/// </summary>
		public virtual int ClearForeImage()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("ClearForeImage", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.ClearForeImage();
		}
		/// <summary>
		/// File name forwarded unchanged; int result returned.
		/// </summary>
		public virtual int LoadForeImageFile(string fileName)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("LoadForeImageFile", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.LoadForeImageFile(fileName);
		}
		/// <summary>
		/// Text forwarded unchanged; int result returned.
		/// </summary>
		public virtual int LoadForeImageText(string text)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("LoadForeImageText", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.LoadForeImageText(text);
		}
		/// <summary>
		/// File name, resolution and withBackground forwarded in order; int result returned.
		/// </summary>
		public virtual int SaveImageFileTifG4(string fileName, int resolution, int withBackground)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveImageFileTifG4", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SaveImageFileTifG4(fileName, resolution, withBackground);
		}
		/// <summary>
		/// Same as SaveImageFileTifG4 minus the file name, returning a string from the control.
		/// </summary>
		public virtual string SaveImageTextTifG4(int resolution, int withBackground)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveImageTextTifG4", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SaveImageTextTifG4(resolution, withBackground);
		}
		/// <summary>
		/// Adds the string ltime to SaveImageFile's arguments and forwards it unchanged.
		/// </summary>
		public virtual int SaveImageFileAtTime(string fileName, int imageType, int resolution, int withBackImage, string ltime)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveImageFileAtTime", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SaveImageFileAtTime(fileName, imageType, resolution, withBackImage, ltime);
		}
		/// <summary>
		/// Adds ltime to SaveImageFileTifG4's arguments and forwards it unchanged.
		/// </summary>
		public virtual int SaveImageFileTifG4AtTime(string fileName, int resolution, int withBackground, string ltime)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveImageFileTifG4AtTime", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SaveImageFileTifG4AtTime(fileName, resolution, withBackground, ltime);
		}
		/// <summary>
		/// Adds ltime to SaveImageText's arguments and forwards it unchanged.
		/// </summary>
		public virtual string SaveImageTextAtTime(int imageType, int resolution, int withBackImage, string ltime)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveImageTextAtTime", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.SaveImageTextAtTime(imageType, resolution, withBackImage, ltime);
		}

        /// <summary>
        /// AxHost calls this to connect events once the COM object exists. Every exception is
        /// caught and dropped, so a failure leaves the events silent without stopping the control
        /// from loading.
        /// </summary>
        protected override void CreateSink()
        {
            try {
                // The multicaster receives this wrapper so that COM event calls arriving at it can
                // be routed back to the Raise methods below.
                eventMulticaster = new AxInkToolNXEventMulticaster(this);
                // Connects the sink to the control's connection point for the _DInkToolNXEvents
                // interface; ocx must already be set by AttachInterfaces, and the resulting cookie
                // is what DetachSink later disconnects.
                cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(InkToolNXLib._DInkToolNXEvents));
            }
            catch (Exception) {
            }
        }

		/// <summary>
		/// Disconnects the event sink. If cookie was never set, the call throws and the empty catch
		/// absorbs it, so detaching never propagates an exception.
		/// </summary>
		protected override void DetachSink()
		{
			try
			{
				cookie.Disconnect();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// AxHost calls this after creating the COM object; it must run before any property or
		/// method can reach the control.
		/// </summary>
		protected override void AttachInterfaces()
		{
			try
			{
				// If the cast throws, the exception is swallowed and ocx stays null, so later
				// members throw InvalidActiveXStateException, or fall back to base values for
				// BackColor and Enabled.
				ocx = (InkToolNXLib._DInkToolNX) GetOcx();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Internal entry point for raising evReplayEnd to subscribers; sender and arguments pass
		/// through unchanged, and nothing happens while the list is null.
		/// </summary>
		internal void RaiseOnevReplayEnd(object sender, EventArgs e)
		{
			if (evReplayEndEvent != null)
			{
				evReplayEndEvent(sender, e);
			}
		}

		/// <summary>
		/// Raises OnPenDown to all subscribers in the combined list, in the order they were added.
		/// </summary>
		internal void RaiseOnOnPenDown(object sender, EventArgs e)
		{
			if (OnPenDownEvent != null)
			{
				OnPenDownEvent(sender, e);
			}
		}

		/// <summary>
		/// Raises OnPenUp the same way, skipping the call when no handler is subscribed.
		/// </summary>
		internal void RaiseOnOnPenUp(object sender, EventArgs e)
		{
			if (OnPenUpEvent != null)
			{
				OnPenUpEvent(sender, e);
			}
		}
	}
}
