// Stand-in for Geckofx's GeckoWebBrowser: a plain Windows Forms control that loads nothing.
// Navigate raises DocumentCompleted for the address with no document, later on the caller's
// thread as a browser would, so WeChat sign-in cannot complete through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Gecko
{
    public class GeckoWebBrowser : Control
    {
        public event EventHandler<GeckoDocumentCompletedEventArgs> DocumentCompleted;

        /// <summary>
        /// Never set in this stub, so it stays null after Navigate, unlike Geckofx, where it holds
        /// the loaded page.
        /// </summary>
        public GeckoDocument Document { get; private set; }

        public void Navigate(string url)
        {
            var args = new GeckoDocumentCompletedEventArgs(new Uri(url));
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => DocumentCompleted?.Invoke(this, args), null);
            }
            else
            {
                DocumentCompleted?.Invoke(this, args);
            }
        }
    }

    public class GeckoDocumentCompletedEventArgs : EventArgs
    {
        public GeckoDocumentCompletedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public class GeckoDocument
    {
        public GeckoHtmlElement[] Images { get; } = new GeckoHtmlElement[0];

        /// <summary>
        /// Always empty, whatever the tag name, unlike Geckofx, which returns matching elements.
        /// </summary>
        public GeckoElementCollection GetElementsByTagName(string tagName)
        {
            return new GeckoElementCollection();
        }
    }

    public class GeckoElementCollection : IEnumerable<GeckoHtmlElement>
    {
        private readonly List<GeckoHtmlElement> _elements = new List<GeckoHtmlElement>();

        public IEnumerator<GeckoHtmlElement> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class GeckoHtmlElement
    {
        public string OuterHtml { get; set; }

        public GeckoStyle Style { get; } = new GeckoStyle();
    }

    public class GeckoStyle
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        public void SetPropertyValue(string propertyName, string value)
        {
            _properties[propertyName] = value;
        }
    }
}
