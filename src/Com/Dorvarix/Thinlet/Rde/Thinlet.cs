namespace Com.Dorvarix.Thinlet.Rde
{
	using System;
	using System.IO;
	using System.Xml;

	/// <summary>
	/// DOM of the Thinlet parser. A node is a chain of object[3] entries {key, value, next}:
	/// {":class", tagName, ...} first, then the attributes {name, "value", ...}, the text
	/// {":text", "text", ...} and the first child of each tag {tag, firstChild, ...}; the
	/// chain ends with {":next", nextSiblingOfTheSameTag, null}, left out when null after a text.
	/// </summary>
	public class Thinlet
	{
		/// <summary>
		/// The tag name is always entry 1 of the node, because the ":class" entry comes first.
		/// </summary>
		public static System.String getClass(System.Object node)
		{
			return (System.String) ((System.Object[]) node)[1];
		}

		/// <summary>
		/// Walks the whole chain from the node itself, so ":class" can be found too. Returns the
		/// first match, or null if absent.
		/// </summary>
		private static System.Object get(System.Object node, System.String key)
		{
			for (System.Object[] entry = (System.Object[]) node; entry != null; entry = (System.Object[]) entry[2])
			{
				if (key.Equals(entry[0]))
				{
					return entry[1];
				}
			}
			return null;
		}

		// A new entry goes before ":next"; a null value removes the entry, but for the ":next"
		// of a node without text (it closes the tag of a node of attributes)
		private static void set(System.Object node, System.String key, System.Object value)
		{
			// The scan starts after the ":class" entry and stops at ":next", so a new key always
			// lands just before ":next".
			System.Object[] previous = (System.Object[]) node;
			System.Object[] entry = (System.Object[]) previous[2];
			while (entry != null && !key.Equals(entry[0]) && !":next".Equals(entry[0]))
			{
				previous = entry;
				entry = (System.Object[]) entry[2];
			}
			// Key absent: insert it before the stopping entry, or do nothing when the value is
			// null.
			if (entry == null || !key.Equals(entry[0]))
			{
				if (value != null)
				{
					previous[2] = new System.Object[] {key, value, entry};
				}
			}
			else if (value != null || (key.Equals(":next") && get(node, ":text") == null))
			{
				entry[1] = value;
			}
			else
			{
				// Unlink the entry by pointing the previous entry past it.
				previous[2] = entry[2];
			}
		}

		public static System.String getDOMText(System.Object node)
		{
			return (System.String) get(node, ":text");
		}

		/// <summary>
		/// Re-setting ":next" lets set drop a null ":next" once text exists. Example:
		/// {":class"}-&gt;{":next",null} becomes {":class"}-&gt;{":text","a"}.
		/// </summary>
		public static void setDOMText(System.Object node, System.String text)
		{
			set(node, ":text", text);
			set(node, ":next", get(node, ":next"));
		}

		public static System.String getDOMAttribute(System.Object node, System.String key)
		{
			return (System.String) get(node, key);
		}

		/// <summary>
		/// index 0 is the first child of this tag. A negative index also gives the first child, and
		/// an index past the end gives null.
		/// </summary>
		public static System.Object getDOMNode(System.Object node, System.String key, int index)
		{
			System.Object child = get(node, key);
			for (int i = 0; i < index && child != null; i++)
			{
				child = get(child, ":next");
			}
			return child;
		}

		public static int getDOMCount(System.Object node, System.String key)
		{
			int count = 0;
			for (System.Object child = get(node, key); child != null; child = get(child, ":next"))
			{
				count++;
			}
			return count;
		}

		public static System.Object createTag(System.Object parent, System.String tagName)
		{
			return createTag(parent, tagName, - 1);
		}

		// index -1 (or past the last one): after the last child of this tag
		public static System.Object createTag(System.Object parent, System.String tagName, int index)
		{
			// A new node starts with an empty ":next" entry, so set inserts attributes ahead of
			// it.
			System.Object node = new System.Object[] {":class", tagName, new System.Object[] {":next", null, null}};
			insertTag(parent, tagName, node, index);
			return node;
		}

		public static void insertTag(System.Object parent, System.String tagName, System.Object node, int index)
		{
			System.Object item = parent;
			System.String key = tagName;
			System.Object next = get(parent, tagName);
			// A negative index never equals i, so the walk runs to the last sibling.
			for (int i = 0; i != index && next != null; i++)
			{
				item = next;
				key = ":next";
				next = get(next, ":next");
			}
			set(item, key, node);
			set(node, ":next", next);
		}

		// copies the entries of a chain (the content of another node) into parent
		public static void insertTag(System.Object parent, System.Object content)
		{
			// Values are stored by reference, not cloned, so parent shares them with content.
			for (System.Object[] entry = (System.Object[]) content; entry != null; entry = (System.Object[]) entry[2])
			{
				if (!":next".Equals(entry[0]))
				{
					set(parent, (System.String) entry[0], entry[1]);
				}
			}
		}

		/// <summary>
		/// Matches by reference. If node is not a child of this tag, nothing changes.
		/// </summary>
		public static void removeTag(System.Object parent, System.String tagName, System.Object node)
		{
			System.Object item = parent;
			System.String key = tagName;
			for (System.Object child = get(parent, tagName); child != null; item = child, key = ":next", child = get(child, ":next"))
			{
				if (child == node)
				{
					set(item, key, get(node, ":next"));
					set(node, ":next", null);
					return;
				}
			}
		}

		public static System.Object parseDOM(System.IO.Stream stream)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;
			settings.IgnoreProcessingInstructions = true;
			XmlReader reader = XmlReader.Create(stream, settings);
			// Skips the declaration and moves to the root element.
			reader.MoveToContent();
			return parseElement(reader);
		}

		/// <summary>
		/// Starts on an element's start tag. Returns with the reader past the element's end tag.
		/// </summary>
		private static System.Object parseElement(XmlReader reader)
		{
			System.Object node = new System.Object[] {":class", reader.Name, new System.Object[] {":next", null, null}};
			// Read before moving onto attributes: on an attribute IsEmptyElement is always false.
			bool empty = reader.IsEmptyElement;
			for (bool attribute = reader.MoveToFirstAttribute(); attribute; attribute = reader.MoveToNextAttribute())
			{
				set(node, reader.Name, reader.Value);
			}
			// Read from an attribute moves to the first node after the start tag.
			reader.Read();
			if (empty)
			{
				return node;
			}
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					// The recursive call already consumed the child's end tag, so no Read is
					// needed here.
					insertTag(node, reader.Name, parseElement(reader), - 1);
				}
				else
				{
					// Each text node replaces ":text", so with mixed content only the last text
					// survives.
					setDOMText(node, reader.Value.Trim());
					reader.Read();
				}
			}
			// Consumes this element's end tag.
			reader.Read();
			return node;
		}
	}
}
