/*
 * One context-menu entry: a command with an id and label, or a separator whose Id stays zero and
 * Label null.
 */
namespace GalsaRio.BrowserHost.ContextMenus
{
	public class ContextMenuItem
	{
		public int Id { get; set; }
		public string Label { get; set; }
		public bool Separator { get; set; }

		public ContextMenuItem(int id, string label)
		{
			Id = id;
			Label = label;
		}

		public ContextMenuItem(bool separator)
		{
			Separator = separator;
		}
	}
}
