using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Turns the published models of the model editor into decks of the deck editor's streams.
    /// </summary>
    public class ModelTranslator
    {
        private readonly StreamTypeEnum _streamType;

        public ModelTranslator(StreamTypeEnum streamType)
        {
            _streamType = streamType;
        }

        /// <summary>
        /// A model makes a new deck in a stream that does not hold it yet; with checkUnits the
        /// model's unit must also be one offered for the stream's product.
        /// </summary>
        public bool CanCreateDeckFromModel(ModelDeckModelsCl model, CaseProductStreamCl stream, bool checkUnits = false)
        {
            if (model == null || stream == null)
            {
                return false;
            }
            if (stream.ProdStreamDeckList.Any(x => x.ModelDeckId == model.ModelDeckId))
            {
                return false;
            }
            return !checkUnits || model.UnitId <= 0 || UnitFitsProduct(model.UnitId, stream.CorpProductId);
        }

        /// <summary>
        /// A model replaces a deck of its own deck type only.
        /// </summary>
        public bool CanReplaceDeckModel(ModelDeckModelsCl model, ProdStreamDeckCl targetDeck, CaseProductStreamCl parentStream)
        {
            if (model == null || targetDeck == null || parentStream == null)
            {
                return false;
            }
            return targetDeck.CorpDeckTypesId == model.DeckTypesId && CanCreateDeckFromModel(model, parentStream, true);
        }

        /// <summary>
        /// The stream deck for the model, or null when the stream already holds the model.
        /// </summary>
        public ProdStreamDeckCl GenerateDeckFromModel(CaseProductStreamCl productStream, ModelDeckModelsCl model)
        {
            if (!CanCreateDeckFromModel(model, productStream))
            {
                return null;
            }
            ModelDeckCl modelDeck = GenerateDeckModelFromModel(model, productStream);
            return CreateStreamDeck(modelDeck, productStream, CurrentUserClass.Instance.GetQualifierId(_streamType));
        }

        /// <summary>
        /// The stream deck for the model that takes the place of the target deck.
        /// </summary>
        public ProdStreamDeckCl GenerateReplacementDeckFromModel(CaseProductStreamCl parentStream, ProdStreamDeckCl targetDeck, ModelDeckModelsCl model)
        {
            if (model == null || targetDeck == null || parentStream == null)
            {
                return null;
            }
            ModelDeckCl modelDeck = GenerateDeckModelFromModel(model, parentStream);
            modelDeck.Sequence = targetDeck.Sequence;
            return CreateStreamDeck(modelDeck, parentStream, targetDeck.CorpQualifierId);
        }

        /// <summary>
        /// A case model deck of the stream that refers to the published model, carrying a copy of
        /// the model's values and segments.
        /// </summary>
        public ModelDeckCl GenerateDeckModelFromModel(ModelDeckModelsCl model, CaseProductStreamCl productStream)
        {
            if (model == null || productStream == null)
            {
                return null;
            }
            ModelDeckCl modelDeck = new ModelDeckCl(true)
            {
                ModelDeckId = model.ModelDeckId,
                IsPublished = true,
                Model = model,
                Label = model.Label,
                Sequence = model.Sequence,
                CorpDeckTypesId = model.DeckTypesId,
                CorpProductId = productStream.CorpProductId,
                CorpStreamId = productStream.CorpStreamId,
                ProdStreamId = productStream.CorpStreamId,
                CaseProductStreamId = productStream.CaseProductStreamId,
                CorpQualfierTypesId = (int)_streamType,
                DeckTypeLabel = model.DeckTypeLabel,
                ProductLabel = productStream.ProductLabel,
                Action = model.Action,
                CurrencyId = model.CurrencyId,
                CurrencyText = model.CurrencyText,
                UnitId = model.UnitId,
                UnitText = model.UnitText,
                IsEnergyFactor = model.IsEnergyFactor,
                FixedEscalation = model.FixedEscalation,
                UntilMajorCap = model.UntilMajorCap,
                StartDate = model.StartDate,
                CapValue = model.CapValue,
                ModelDeckSegmentList = new SortableObservableCollection<ModelDeckSegmentCl>()
            };
            foreach (var segment in model.Segments)
            {
                var copy = new ModelDeckSegmentStruc
                {
                    ModelDeckSegmentId = segment.Segment.ModelDeckSegmentId,
                    ModelDeckId = model.ModelDeckId,
                    Sequence = segment.Sequence,
                    Length = segment.Months,
                    SegmentValue = segment.Value
                };
                modelDeck.AddSegment(new ModelDeckSegmentCl(copy, modelDeck), true);
            }
            modelDeck.DecLoading();
            // Set once loading is over: the deck's status is not taken while it loads.
            modelDeck.Dirty = RecordStatus.Insert;
            modelDeck.Initialize();
            return modelDeck;
        }

        private ProdStreamDeckCl CreateStreamDeck(ModelDeckCl modelDeck, CaseProductStreamCl productStream, int corpQualifierId)
        {
            return new ProdStreamDeckCl(modelDeck, _streamType)
            {
                Dirty = RecordStatus.Insert,
                GridId = Guid.NewGuid(),
                CorpQualifierId = corpQualifierId,
                CaseProductStreamId = productStream.CaseProductStreamId,
                CorpProductId = productStream.CorpProductId,
                CorpStreamId = productStream.CorpStreamId,
                ProdStreamId = productStream.CorpStreamId
            };
        }

        private static bool UnitFitsProduct(int unitId, int corpProductId)
        {
            List<ModelUnits> units = ProductsFunc.ProductType(corpProductId) == Product_TypesEnum.Gas
                ? UnitsForModels.gasUnits(DeckModelUnitTypeEnum.Volume).Concat(UnitsForModels.gasUnits(DeckModelUnitTypeEnum.Energy)).ToList()
                : UnitsForModels.nonGasUnits(corpProductId);
            return units.Any(x => x.UnitId == unitId);
        }
    }
}
