/*
 * Extends a qualified product with an enabled flag and with lists of default corporate decks and
 * streams for one stream type. The explicit conversion wraps a QualifiedProductsStruc as WorkStruc
 * with empty lists. GetDefaults rebuilds both lists from the corporate deck set and the shared
 * corporate stream list, and it leaves them empty when CurrentCaseCl has no case id above 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels
{
    public class ProductDefaults : QualifiedProductCl
    {
        private bool _isEnabled;
        private List<CorpStreamStruc> _defaultStreams;
        private List<DeckSetStruc> _defaultDecks;

        /// <summary>
        /// Raises the change notification only when the value actually changes.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value) return;
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public List<CorpStreamStruc> DefaultStreams
        {
            // Created on first read, so callers never get null. Assigning null through the setter
            // just causes a new empty list on the next read.
            get => _defaultStreams ?? (_defaultStreams = new List<CorpStreamStruc>());
            set { _defaultStreams = value; }
        }

        public List<DeckSetStruc> DefaultDecks
        {
            get => _defaultDecks ?? (_defaultDecks = new List<DeckSetStruc>());
            set { _defaultDecks = value; }
        }

        public static explicit operator ProductDefaults(QualifiedProductsStruc x)
        {
            // A null struct throws instead of producing an empty product.
            if (x == null) throw new InvalidOperationException();
            return new ProductDefaults
            {
                DefaultDecks = new List<DeckSetStruc>(),
                DefaultStreams = new List<CorpStreamStruc>(),
                WorkStruc = x
            };
        }

        public void GetDefaults(StreamTypeEnum pStreamType)
        {
            // Both lists are reset before the case check, so defaults from an earlier call never
            // survive.
            _defaultStreams = new List<CorpStreamStruc>();
            _defaultDecks = new List<DeckSetStruc>();
            if (CurrentCaseCl.Instance.CaseId <= 0)
            {
                return;
            }

            var cc = new CorpDeckSet();
            cc.getAll();
            var allDecks = cc.WorkList.ToList();
            if (allDecks.Any())
            {
                // Tax takes only tax-category decks, ordered by DeckSequence.
                if (pStreamType == StreamTypeEnum.Tax)
                {
                    var corpDecks = allDecks.Where(x => x.StreamCategoryId == (int) StreamTypeEnum.Tax).OrderBy(x => x.DeckSequence)
                        .ToList();
                    if (corpDecks.Any())
                    {
                        foreach (var d in corpDecks) _defaultDecks.Add(d);
                    }
                }
                else if (allDecks.Where(x => x.StreamCategoryId == (int) pStreamType).OrderBy(x => x.DeckSequence).ToList().Any())
                {
                    // This branch runs only if the category has at least one deck. It then adds
                    // that category's decks plus, for Rev or Exp, the add and percent escalation
                    // decks from any category, in the order the set returned them rather than by
                    // sequence.
                    foreach (var d in allDecks)
                    {
                        if (d.StreamCategoryId == (int) pStreamType || ((d.DeckTypeId == (int)DeckTypesEnum.Deck_Add_Escalation || d.DeckTypeId == (int)DeckTypesEnum.Deck_Percent_Escalation) && (pStreamType == StreamTypeEnum.Rev || pStreamType == StreamTypeEnum.Exp)))
                        {
                            _defaultDecks.Add(d);
                        }
                    }
                }
            }

            // The shared stream list is loaded only when it is missing or empty. Later calls reuse
            // it.
            if (CorpStreamClass.CorpStreamClassInstance.WorkList == null || CorpStreamClass.CorpStreamClassInstance.WorkList.Count() == 0)
            {
                CorpStreamClass.CorpStreamClassInstance.getAll();
            }
            var allStreams = CorpStreamClass.CorpStreamClassInstance.WorkList.ToList();
            if (allStreams.Any())
            {
                // Streams of the same category, ordered by StreamId.
                var streams = allStreams.Where(x => x.StreamCategoryId == (int) pStreamType).OrderBy(x => x.StreamId).ToList();
                if (streams.Any())
                {
                    foreach (var d in streams) _defaultStreams.Add(d);
                }
            }
        }
    }
}
