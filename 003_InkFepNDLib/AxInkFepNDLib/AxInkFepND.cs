using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxInkFepNDLib
{
	/// <summary>
	/// ActiveX host of the InkFepND recogniser, written like AxInkToolNX: every member forwards to
	/// the control through _DInkFepND and throws InvalidActiveXStateException while no control is
	/// attached. It holds the members the handwriting pad uses.
	/// </summary>
	[DesignTimeVisible(true)]
	[AxHost.ClsidAttribute("{766eaa91-a6d3-455b-add1-1a1c08c1b7fb}")]
	public class AxInkFepND : System.Windows.Forms.AxHost
	{
		private InkFepNDLib._DInkFepND ocx;

		public AxInkFepND() : base("766eaa91-a6d3-455b-add1-1a1c08c1b7fb")
		{
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int RecogSpace
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("RecogSpace", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.RecogSpace;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("RecogSpace", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.RecogSpace = value;
			}
		}

		public virtual string GetString()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GetString", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.GetString();
		}

		public virtual void ClearInk()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("ClearInk", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.ClearInk();
		}

		public virtual short LoadInkText(string text)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("LoadInkText", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.LoadInkText(text);
		}

		public virtual void SetRecognizerKind(ushort dicKind, string customer)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SetRecognizerKind", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.SetRecognizerKind(dicKind, customer);
		}

		protected override void AttachInterfaces()
		{
			try
			{
				// As in AxInkToolNX, a failed cast leaves ocx null and every member then throws.
				ocx = (InkFepNDLib._DInkFepND) GetOcx();
			}
			catch (Exception)
			{
			}
		}
	}
}
