/*
 * Pairs one corp static variable with one model deck and also exposes each of them through its
 * interface type for IStaticVarDeck. The constructor creates both objects. Clear resets both in
 * place, recreates whichever one is null, and sets FromImport back to false.
 */
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
{
    public class StaticVarDeckStruc : IStaticVarDeck
    {
        public CorpStaticVariableStruc CorpStaticVariable { get; set; }
        public ICorpStaticVariable CorpStaticVariableInterface
        {
            get
            {
                // Returns the same object as CorpStaticVariable, so a change made through either
                // property shows in both.
                return this.CorpStaticVariable;
            }
        }

        public ModelDeckEditorStruc ModelDeck { get; set; }
        public IModelDeckEditor ModelDeckInterface
        {
            get
            {
                return this.ModelDeck;
            }
        }

        public bool FromImport { get; set; }

        public Common.RecordStatus Status { get; set; }

        public StaticVarDeckStruc()
        {
            FromImport = false;
            CorpStaticVariable = new CorpStaticVariableStruc();
            ModelDeck = new ModelDeckEditorStruc();
            Status = Common.RecordStatus.Clean;
        }

        public void Clear()
        {
            if (CorpStaticVariable == null)
            {
                CorpStaticVariable = new CorpStaticVariableStruc();
            }
            else
            {
                CorpStaticVariable.Clear();
            }

            FromImport = false;

            if (ModelDeck == null)
            {
                ModelDeck = new ModelDeckEditorStruc();
                // A newly created deck is given an empty segment list here.
                ModelDeck.Segments = new phdBaseListCl<ModelDeckSegmentEditorStruc>();
            }
            else
            {
                // Segments are emptied before the deck's own Clear runs; Status keeps its current
                // value.
                ModelDeck.Segments.Clear();
                ModelDeck.Clear();
            }
        }
    }
}
