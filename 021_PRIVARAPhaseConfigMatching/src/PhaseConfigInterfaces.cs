using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhaseConfig.Matching
{
    /// <summary>
    /// Describes a field configuration that is part of a business model
    /// part of a flowsheet
    /// </summary>
    public interface IPhaseConfigModel : IEquatable<IPhaseConfigModel>
    {
        /// <summary>
        /// Gets or sets the id of the phase configuration
        /// </summary>
        int ModelPhaseConfigurationId { get; set; }

        /// <summary>
        /// Gets or sets the phase attribute
        /// </summary>
        PhaseAttributesEnum PhaseAttribute { get; set; }

        /// <summary>
        /// Gets or sets the major phase id -- cyclic, co-produced, flow, or watercut
        /// </summary>
        int MajorPhaseId { get; set; }

        /// <summary>
        /// Gets or sets the minor phase id
        /// </summary>
        int MinorPhaseId { get; set; }

        /// <summary>
        /// Gets or set a Sha256Hash value that represents the <see cref="Products"/>
        /// as a string.
        /// </summary>
        /// <remarks>we use this to find equal field configurations quickly</remarks>
        string Sha256Hash { get; set; }

        /// <summary>
        /// Gets or sets the label for the phase configuration.  Should be suitable for display in a UI. You
        /// can also leave this blank, in which case the system will provide a label for you.
        /// </summary>
        string Label { get; set; }

        /// <summary>
        /// Indicates that this is a default phase configuration for the model
        /// there can only be one phase configuration with a true value in this
        /// property for a given product type, all others should be false
        /// </summary>
        bool IsDefault { get; set; }

        /// <summary>
        /// Indicates that this is a default phase configuration for the model and should not be deleted
        /// there can only be one phase configuration with a true value in this
        /// property for a given product type, all others should be false
        /// </summary>
        bool DoNotDelete { get; set; }

        /// <summary>
        /// Status of the record for data vaildation and record saving
        /// </summary>
        RecordStatus Status { get; set; }

        /// <summary>
        /// Gets or sets a collection of <see cref="IPhaseConfigProductModel"/>
        /// Represents the set of products that make up the flowsheet model
        /// </summary>
        IList<IPhaseConfigProductModel> Products { get; set; }
    }

    /// <summary>
    /// desribes a product (field or otherwise) within a flowsheet
    /// </summary>
    public interface IPhaseConfigProductModel : IEquatable<IPhaseConfigProductModel>
    {
        /// <summary>
        /// Gets or sets the id of the phase configuration product
        /// </summary>
        int ModelPhaseConfigProductsId { get; set; }

        /// <summary>
        /// Gets or sets the id of the phase configuration that this <see cref="IPhaseConfigProductModel"/> belongs to
        /// </summary>
        int ModelPhaseConfigurationId { get; set; }

        /// <summary>
        /// Gets or sets the corporate product id that this <see cref="IPhaseConfigProductModel"/> is mapped to.
        /// </summary>
        int CorpProductId { get; set; }

        /// <summary>
        /// Gets or sets the model row id for the product formula
        /// </summary>
        int ModelProductFormulaId { get; set; }

        /// <summary>
        /// Gets or sets a label for this flowsheet product. this can be displayed in a UI.
        /// </summary>
        string Label { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Product_TypesEnum"/> for this configuration
        /// </summary>
        Product_TypesEnum ProductType { get; set; }
 
        /// <summary>
        /// Gets or sets the history basis for the model <see cref="History_BasisEnum"/>
        /// </summary>
        History_BasisEnum HistoryBasis { get; set; }

        /// <summary>
        /// Gets or sets the projection value basis for the phd <see cref="ProjectionBasisEnum"/>
        /// </summary>
        ProjectionBasisEnum ProjectionBasis { get; set; }

        /// <summary>
        /// Gets or sets the xml form of the rule as used in PHD
        /// only valid when the <see cref="ProductType"/> is <see cref="Product_TypesEnum.Pseudo"/>
        /// </summary>
        string XMLForm { get; set; }

        /// <summary>
        /// Gets or sets the binary form of the rule as used in PHD
        /// only valid when the <see cref="ProductType"/> is <see cref="Product_TypesEnum.Pseudo"/>
        /// </summary>
        /// <remarks>the product formula object flattened to a binary form</remarks>
        byte[] BinForm { get; set; }

        /// <summary>
        /// Gets or sets canonical form of the rule as used in PHD
        /// </summary>
        string CanonicalFormula { get; set; }

        /// <summary>
        /// Status of the record for data vaildation and record saving
        /// </summary>
        RecordStatus Status { get; set; }
    }
}
