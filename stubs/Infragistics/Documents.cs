// Stands in for the Infragistics WPF v21.2 syntax editor and its text document model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Documents;

namespace Infragistics.Documents
{
    /// <summary>Line (0-based) and character (0-based) of a place in a text.</summary>
    public struct TextLocation
    {
        public TextLocation(int line, int character)
        {
            Line = line;
            Character = character;
        }

        public int Line { get; }
        public int Character { get; }
    }

    /// <summary>A kind of text span (keyword, comment...) that an appearance map styles.</summary>
    public sealed class ClassificationType
    {
        private ClassificationType(string name) { Name = name; }

        public string Name { get; }

        public static ClassificationType Undefined { get; } = new ClassificationType("Undefined");
        public static ClassificationType Keyword { get; } = new ClassificationType("Keyword");
        public static ClassificationType Comment { get; } = new ClassificationType("Comment");
        public static ClassificationType StringLiteral { get; } = new ClassificationType("StringLiteral");
        public static ClassificationType Number { get; } = new ClassificationType("Number");
        public static ClassificationType Identifier { get; } = new ClassificationType("Identifier");
        public static ClassificationType Operator { get; } = new ClassificationType("Operator");

        public override string ToString() => Name;
    }

    /// <summary>One line of a snapshot.</summary>
    public sealed class DocumentSnapshotLine
    {
        internal DocumentSnapshotLine(TextSnapshot snapshot, int index, int overallOffset, int length)
        {
            Snapshot = snapshot;
            Index = index;
            OverallOffset = overallOffset;
            Length = length;
        }

        public TextSnapshot Snapshot { get; }
        public int Index { get; }
        public int OverallOffset { get; }
        public int Length { get; }
        public string GetText() => Snapshot.GetText(OverallOffset, Length);
    }

    /// <summary>The text of a document at one moment; it never changes.</summary>
    public sealed class TextSnapshot
    {
        private readonly string text;
        private readonly int[] lineStarts;

        internal TextSnapshot(TextDocument document, string text)
        {
            Document = document;
            this.text = text ?? string.Empty;
            var starts = new List<int> { 0 };
            for (int i = 0; i < this.text.Length; i++)
                if (this.text[i] == '\n') starts.Add(i + 1);
            lineStarts = starts.ToArray();
        }

        public TextDocument Document { get; }
        public int Length => text.Length;

        public string GetText() => text;

        public string GetText(int offset, int length)
        {
            offset = Math.Max(0, Math.Min(offset, text.Length));
            return text.Substring(offset, Math.Max(0, Math.Min(length, text.Length - offset)));
        }

        public int LineIndexFromOffset(int offset)
        {
            int index = Array.BinarySearch(lineStarts, Math.Max(0, Math.Min(offset, text.Length)));
            return index >= 0 ? index : ~index - 1;
        }

        public TextLocation LocationFromOffset(int offset)
        {
            int line = LineIndexFromOffset(offset);
            return new TextLocation(line, Math.Max(0, Math.Min(offset, text.Length)) - lineStarts[line]);
        }

        public int OffsetFromLocation(TextLocation location)
        {
            int line = Math.Max(0, Math.Min(location.Line, lineStarts.Length - 1));
            return Math.Min(text.Length, lineStarts[line] + Math.Max(0, location.Character));
        }

        public DocumentSnapshotLine LineFromIndex(int index)
        {
            int start = lineStarts[index];
            int end = index + 1 < lineStarts.Length ? lineStarts[index + 1] : text.Length;
            return new DocumentSnapshotLine(this, index, start, end - start);
        }

        public IEnumerable<DocumentSnapshotLine> Lines => Enumerable.Range(0, lineStarts.Length).Select(LineFromIndex);
    }

    /// <summary>A position in a snapshot.</summary>
    public struct SnapshotPoint
    {
        public SnapshotPoint(TextSnapshot snapshot, int position)
        {
            Snapshot = snapshot;
            Position = Math.Max(0, Math.Min(position, snapshot?.Length ?? 0));
        }

        public TextSnapshot Snapshot { get; }
        public int Position { get; }

        public static SnapshotPoint FromTextLocation(TextLocation location, TextSnapshot snapshot) => new SnapshotPoint(snapshot, snapshot.OffsetFromLocation(location));

        public SnapshotPoint Add(int offset) => new SnapshotPoint(Snapshot, Position + offset);
        public SnapshotPoint Subtract(int offset) => new SnapshotPoint(Snapshot, Position - offset);
    }

    public class TextChangingEventArgs : EventArgs
    {
        public TextChangingEventArgs(TextSnapshot before, TextSnapshot after)
        {
            Before = before;
            After = after;
        }

        public TextSnapshot Before { get; }
        public TextSnapshot After { get; }
        public bool Cancel { get; set; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(TextSnapshot before, TextSnapshot after)
        {
            Before = before;
            After = after;
        }

        public TextSnapshot Before { get; }
        public TextSnapshot After { get; }
    }

    /// <summary>Editable text: each change makes a new snapshot, after TextChanging (which may cancel).</summary>
    public class TextDocument
    {
        public TextDocument()
        {
            CurrentSnapshot = new TextSnapshot(this, string.Empty);
        }

        public Infragistics.Documents.Parsing.LanguageBase Language { get; set; }

        private TextSnapshot currentSnapshot;

        public TextSnapshot CurrentSnapshot { get => currentSnapshot; private set { currentSnapshot = value; SnapshotReplaced?.Invoke(this, EventArgs.Empty); } }

        /// <summary>Raised for every new snapshot, InitializeText's too, so an editor shows the current text.</summary>
        internal event EventHandler SnapshotReplaced;

        public event EventHandler<TextChangingEventArgs> TextChanging;
        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>Replaces all text without raising change events.</summary>
        public void InitializeText(string text) => CurrentSnapshot = new TextSnapshot(this, text);

        public bool Insert(int offset, string text) => Change(offset, 0, text ?? string.Empty);

        public bool Delete(int offset, int length) => Change(offset, length, string.Empty);

        public bool Replace(int offset, int length, string text) => Change(offset, length, text ?? string.Empty);


        private bool Change(int offset, int length, string insert)
        {
            string current = CurrentSnapshot.GetText();
            offset = Math.Max(0, Math.Min(offset, current.Length));
            length = Math.Max(0, Math.Min(length, current.Length - offset));
            if (length == 0 && insert.Length == 0) return false;
            TextSnapshot before = CurrentSnapshot;
            var after = new TextSnapshot(this, current.Substring(0, offset) + insert + current.Substring(offset + length));
            var changing = new TextChangingEventArgs(before, after);
            TextChanging?.Invoke(this, changing);
            if (changing.Cancel) return false;
            CurrentSnapshot = after;
            TextChanged?.Invoke(this, new TextChangedEventArgs(before, after));
            return true;
        }
    }
}

namespace Infragistics.Documents.Parsing
{
    /// <summary>A language the document is parsed in.</summary>
    public abstract class LanguageBase
    {
        public abstract string Name { get; }
    }

    /// <summary>Plain text: no parsing, every span is Undefined.</summary>
    public sealed class PlainTextLanguage : LanguageBase
    {
        public static PlainTextLanguage Instance { get; } = new PlainTextLanguage();

        private PlainTextLanguage() { }

        public override string Name => "PlainText";
    }
}

namespace Infragistics.Controls.Editors
{
    /// <summary>How text of one classification looks.</summary>
    public class TextDocumentAppearance
    {
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public FontStyle FontStyle { get; set; } = FontStyles.Normal;
    }

    /// <summary>Which appearance each classification type gets.</summary>
    public class ClassificationAppearanceMap
    {
        private readonly Dictionary<ClassificationType, (TextDocumentAppearance Appearance, bool Overwrite)> entries = new Dictionary<ClassificationType, (TextDocumentAppearance, bool)>();

        public void AddMapEntry(ClassificationType classificationType, TextDocumentAppearance appearance, bool overwriteExisting)
        {
            if (entries.ContainsKey(classificationType) && !overwriteExisting)
                throw new InvalidOperationException("The map already has an entry for " + classificationType + ".");
            entries[classificationType] = (appearance, overwriteExisting);
        }

        public bool RemoveMapEntry(ClassificationType classificationType) => entries.Remove(classificationType);

        /// <summary>
        /// This stub only stores and looks up appearances; its editor never applies them to the
        /// text, unlike the Infragistics editor, which draws each classified span with the
        /// appearance mapped to its classification type.
        /// </summary>
        public TextDocumentAppearance GetAppearance(ClassificationType classificationType)
            => entries.TryGetValue(classificationType, out var entry) ? entry.Appearance : null;
    }

    /// <summary>The selection (and caret) of a document view.</summary>
    public class EditorSelectionManager
    {
        private readonly EditorDocumentView view;
        private SnapshotPoint selectionStart;
        private SnapshotPoint selectionEnd;

        internal EditorSelectionManager(EditorDocumentView view)
        {
            this.view = view;
        }

        public SnapshotPoint SelectionStart { get => Current(selectionStart); set => selectionStart = value; }
        public SnapshotPoint SelectionEnd { get => Current(selectionEnd); set => selectionEnd = value; }
        public string SelectedText => view.CurrentSnapshot.GetText(SelectionStart.Position, SelectionEnd.Position - SelectionStart.Position);

        /// <summary>Points kept against an older snapshot are moved onto the current one (by offset).</summary>
        private SnapshotPoint Current(SnapshotPoint point) => point.Snapshot == view.CurrentSnapshot ? point : new SnapshotPoint(view.CurrentSnapshot, point.Position);

        public void SelectAll()
        {
            selectionStart = new SnapshotPoint(view.CurrentSnapshot, 0);
            selectionEnd = new SnapshotPoint(view.CurrentSnapshot, view.CurrentSnapshot.Length);
        }

        public void MoveToEndOfLine()
        {
            TextSnapshot snapshot = view.CurrentSnapshot;
            DocumentSnapshotLine line = snapshot.LineFromIndex(snapshot.LineIndexFromOffset(SelectionEnd.Position));
            string text = line.GetText().TrimEnd('\r', '\n');
            selectionStart = selectionEnd = new SnapshotPoint(snapshot, line.OverallOffset + text.Length);
        }

        /// <summary>Adds a tab at the start of every selected line.</summary>
        public void IncreaseIndent() => ForEachSelectedLine(line => view.Document.Insert(line.OverallOffset, "\t"));

        /// <summary>Removes one tab (or up to four spaces) from the start of every selected line.</summary>
        public void DecreaseIndent() => ForEachSelectedLine(line =>
        {
            string text = line.GetText();
            int remove = text.StartsWith("\t") ? 1 : text.TakeWhile(c => c == ' ').Take(4).Count();
            if (remove > 0) view.Document.Delete(line.OverallOffset, remove);
        });

        private void ForEachSelectedLine(Action<DocumentSnapshotLine> action)
        {
            TextSnapshot snapshot = view.CurrentSnapshot;
            int first = snapshot.LineIndexFromOffset(SelectionStart.Position);
            int last = snapshot.LineIndexFromOffset(SelectionEnd.Position);
            for (int i = last; i >= first; i--)
                action(view.CurrentSnapshot.LineFromIndex(i));
        }
    }

    /// <summary>A view of the editor's document: its current snapshot, visible lines and selection.</summary>
    public class EditorDocumentView
    {
        internal EditorDocumentView(XamSyntaxEditor editor)
        {
            Editor = editor;
            SelectionManager = new EditorSelectionManager(this);
        }

        public XamSyntaxEditor Editor { get; }
        public TextDocument Document => Editor.Document;
        public TextSnapshot CurrentSnapshot => Editor.Document.CurrentSnapshot;
        public EditorSelectionManager SelectionManager { get; }
        /// <summary>
        /// This stub lists every line of the current snapshot, whether or not it is scrolled into
        /// view, unlike Infragistics, where this holds only the lines the view currently shows.
        /// </summary>
        public IList<DocumentSnapshotLine> VisibleLines => CurrentSnapshot.Lines.ToList();
    }

    /// <summary>Code editor over a TextDocument.</summary>
    public class XamSyntaxEditor : Control
    {
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(TextDocument), typeof(XamSyntaxEditor), new FrameworkPropertyMetadata(null, OnDocumentChanged));
        public static readonly DependencyProperty ClassificationAppearanceMapProperty = DependencyProperty.Register("ClassificationAppearanceMap", typeof(ClassificationAppearanceMap), typeof(XamSyntaxEditor));

        private EditorDocumentView activeView;
        private TextBox box;

        /// <summary>The template: a text box (PART_Text) showing the document's text; typing replaces it.</summary>
        static XamSyntaxEditor()
        {
            // The stub's template is one plain TextBox, so the text shows without any
            // classification styling and without the library's own document view presenter, unlike
            // the real XamSyntaxEditor, which draws its documents through its own views.
            var text = new FrameworkElementFactory(typeof(TextBox), "PART_Text");
            text.SetValue(TextBox.AcceptsReturnProperty, true);
            text.SetValue(TextBox.AcceptsTabProperty, true);
            TemplateProperty.OverrideMetadata(typeof(XamSyntaxEditor), new FrameworkPropertyMetadata(new ControlTemplate(typeof(XamSyntaxEditor)) { VisualTree = text }));
        }

        public TextDocument Document { get => (TextDocument)GetValue(DocumentProperty); set => SetValue(DocumentProperty, value); }
        public ClassificationAppearanceMap ClassificationAppearanceMap { get => (ClassificationAppearanceMap)GetValue(ClassificationAppearanceMapProperty); set => SetValue(ClassificationAppearanceMapProperty, value); }

        /// <summary>The view of the document with the focus; null while there is no document.</summary>
        public EditorDocumentView ActiveDocumentView => Document == null ? null : activeView ?? (activeView = new EditorDocumentView(this));

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            box = GetTemplateChild("PART_Text") as TextBox;
            if (box == null) return;
            box.TextChanged += (s, e) =>
            {
                if (Document == null || box.Text == Document.CurrentSnapshot.GetText()) return;
                Document.Replace(0, Document.CurrentSnapshot.Length, box.Text);
                ShowDocument();
            };
            box.SelectionChanged += (s, e) =>
            {
                if (ActiveDocumentView == null) return;
                ActiveDocumentView.SelectionManager.SelectionStart = new SnapshotPoint(Document.CurrentSnapshot, box.SelectionStart);
                ActiveDocumentView.SelectionManager.SelectionEnd = new SnapshotPoint(Document.CurrentSnapshot, box.SelectionStart + box.SelectionLength);
            };
            ShowDocument();
        }

        /// <summary>Puts the document's text in the text box (a cancelled change is put back this way).</summary>
        private void ShowDocument()
        {
            string text = Document?.CurrentSnapshot.GetText() ?? string.Empty;
            if (box != null && box.Text != text) box.Text = text;
        }

        private void OnSnapshotReplaced(object sender, EventArgs e) => ShowDocument();

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (XamSyntaxEditor)d;
            editor.activeView = null;
            if (e.OldValue is TextDocument old) old.SnapshotReplaced -= editor.OnSnapshotReplaced;
            if (e.NewValue is TextDocument document) document.SnapshotReplaced += editor.OnSnapshotReplaced;
            editor.ShowDocument();
        }
    }
}

namespace Infragistics.Controls.Editors.Primitives
{
    /// <summary>The element of a syntax editor's template that shows one document view.</summary>
    public class EditorDocumentViewPresenter : Control
    {
    }
}
