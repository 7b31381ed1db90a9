namespace AxInkToolNXLib
{
	/// <summary>
	/// With ClassInterfaceType.None, COM clients see this class only through the _DInkToolNXEvents
	/// interface it implements.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class AxInkToolNXEventMulticaster : InkToolNXLib._DInkToolNXEvents
	{ // local implementation of COM interface
		
		/// <summary>
		/// Each handler passes this control's Raise method an empty EventArgs, with the control
		/// itself as sender.
		/// </summary>
		private AxInkToolNX  parent;
		
		public AxInkToolNXEventMulticaster( AxInkToolNX  parent)
		{
			this.parent = parent;
		}

		public virtual void evReplayEnd()
		{
			System.EventArgs  e = new System.EventArgs ();
			parent.RaiseOnevReplayEnd(parent, e);
		}

		public virtual void OnPenDown()
		{
			System.EventArgs  e = new System.EventArgs ();
			parent.RaiseOnOnPenDown(parent, e);
		}

		/// <summary>
		/// Pen-up arrives with no data, so handlers cannot tell where the stroke ended.
		/// </summary>
		public virtual void OnPenUp()
		{
			System.EventArgs  e = new System.EventArgs ();
			parent.RaiseOnOnPenUp(parent, e);
		}

	}

}
