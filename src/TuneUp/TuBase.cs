using jQueryApi;

namespace TuneUp {
	/// <summary>
	/// Base of the page widgets that slide open. The subclass builds Element and may hook the
	/// slide.
	/// </summary>
	public class TuBase {
		protected jQueryObject Element;

		protected virtual int SlideOpenSpeed {
			get { return 400; }
		}

		protected virtual void BeforeSlideOpen(jQueryObject el) {}

		protected virtual void AfterSlideOpen(jQueryObject el) {}

		protected void SlideOpen() {
			BeforeSlideOpen(Element);
			Element.SlideDown(SlideOpenSpeed, () => AfterSlideOpen(Element));
		}

		/// <summary>
		/// Shows a hidden Element so it can be measured. Returns whether it was already visible;
		/// pass that to TempClose.
		/// </summary>
		protected bool TempOpen() {
			bool open = Element.Is(":visible");
			if(!open) Element.Show();
			return open;
		}

		protected void TempClose(bool open) {
			if(!open) Element.Hide();
		}
	}
}
