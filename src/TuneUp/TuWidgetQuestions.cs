/*
 * Declares three empty classes, each with only a parameterless constructor.
 */
using jQueryApi;
using jQueryApi.UI;
using MagicWheel;
using ZendeNex;

namespace TuneUp {
	public class Question {
		public Question() {}
	}

	public class QuestionText {
		public QuestionText() {}
	}

	public class QuestionScale {
		public QuestionScale() {}
	}
}
