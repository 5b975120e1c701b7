// Stand-in for the maker's Jarvis library: OnScreen, an element's size and font size as laid out.
using jQueryApi;

namespace Jarvis
{
    public class OnScreen
    {
        public double width, height, fontSize;

        public OnScreen GetMetricsFrom(jQueryObject el)
        {
            width = el.GetWidth();
            height = el.GetHeight();
            fontSize = ZendeNex.Text.PxPerEm(el);
            return this;
        }
    }
}
