/*
 * Holds in-memory rows for graph title settings, graph title lines, links from case product
 * projections to model projections, case cash templates, and links from stream deck buttons to
 * model decks. Each type keeps its values in fields or properties. Each has a Clear method that
 * puts it back to the state of a new record whose status is RecordStatus.Insert. Equality and
 * ordering are done by hand. Equals checks only some of the fields, and Compare orders by one or
 * more id or text keys, so sorting and matching depend on which keys each type chooses.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    #region GraphTitleLinesStruc
    /// <summary>
    /// Стандартная структура для чтения данных из справочника GraphTitleLinesPT
    /// </summary>
    public struct GraphTitleLinesStruc : IEquatable<GraphTitleLinesStruc>, IComparer<GraphTitleLinesStruc>, IComparable<GraphTitleLinesStruc>
    {

        /// <summary>
        /// Record id. Clear sets it to -1, and Compare orders line records by it alone.
        /// </summary>
        int graphTitleLinesId;
        int graphTitleId; 
        /// <summary>
        /// Местоположение поля (начало, середина, конец)
        /// 1 - верхний левый, 2 - верхний центр, 3 - верхний правый, 4 - нижний левый, 5 - нижний центр, 6 - нижний правый 
        /// </summary>
        byte titleLocation;
        /// <summary>
        /// Порядок поля для каждого местоположения
        /// Случаный диапазон - будут браться только БОЛЬШИЕ 
        /// </summary>
        byte titleOrder;
        /// <summary>
        /// Флаг отображения названия поля в заголовке или нет логическое
        /// 0 - не иввводить навзание поля в итоговый заголвоко
        /// 1 - вводить 
        /// </summary>
        bool titleLabelFlag;  
        /// <summary>
        /// Значения ID поля в соответствии с типом поля в графике
        /// </summary>
        int titleId;
       
        /// <summary>
        /// Kept and exposed through TitleCategory, but it takes no part in Equals and Clear does
        /// not reset it.
        /// </summary>
        int titleCategory;
        
        int corpIdCodeId;
       
        /// <summary>
        /// Clear sets this to RecordStatus.Insert. It is not checked by Equals, so two records that
        /// differ only in status are equal.
        /// </summary>
        RecordStatus status;
       
        /// <summary>
        /// Clear sets this to 0. Like status, it is left out of Equals and Compare.
        /// </summary>
        int nextInsertedId;


        /// <summary>
        /// Идентификатор записи в списке
        /// </summary>
        public int GraphTitleLinesId
        {
            get { return graphTitleLinesId; }
            set { graphTitleLinesId = value; }
        }
        /// <summary>
        /// Идентификатор группы заголовков, к котрой принадлежит запись
        /// </summary>
        public int GraphTitleId
        {
            get { return graphTitleId; }
            set { graphTitleId = value; }
        }
        /// <summary>
        /// Местоположение поля (начало, середина, конец)
        /// 1 - верхний левый, 2 - верхний центр, 3 - верхний правый, 4 - нижний левый, 5 - нижний центр, 6 - нижний правый 
        /// </summary>
        public byte TitleLocation
        {
            get { return titleLocation; }
            set { titleLocation = value; }
        }
        /// <summary>
        /// Порядок поля для каждого местоположения
        /// Случаный диапазон - будут браться только БОЛЬШИЕ
        /// </summary>
        public byte TitleOrder
        {
            get { return titleOrder; }
            set { titleOrder = value; }
        }
        /// <summary>
        /// Флаг отображения названия поля в заголовке или нет логическое
        /// 0 - не иввводить навзание поля в итоговый заголвоко
        /// 1 - вводить 
        /// </summary>
        public bool TitleLabelFlag
        {
            get { return titleLabelFlag; }
            set { titleLabelFlag = value; }
        }
        /// <summary>
        /// Значения ID поля в соответствии с типом поля в графике
        /// </summary>
        public int TitleId
        {
            get { return titleId; }
            set { titleId = value; }
        }
        
        public int TitleCategory
        {
            get { return titleCategory; }
            set { titleCategory = value; }
        }
       
        public int CorpIdCodeId
        {
            get { return corpIdCodeId; }
            set { corpIdCodeId = value; }
        }
    
        /// <summary>
        /// Статус записи справочника DraphTitleLinesPT
        /// </summary>
        public RecordStatus Status
        {
            get { return status; }
            set { status = value; }
        }
      
        /// <summary>
        /// Последующий ID для новой записи в справочнике
        /// </summary>
        public int NextInsertedId
        {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }

        /// <summary>
        /// Метод очищения структуры
        /// </summary>
        public void Clear()
        {
            // Resets the id to -1 and status to Insert. titleId and titleCategory are not touched
            // and keep whatever values they had before the call.
            graphTitleLinesId = -1;
            graphTitleId = 0;
            titleLocation = 0;
            titleOrder = 0;
            titleLabelFlag = false;
            corpIdCodeId = 0;
            nextInsertedId = 0;
            status = RecordStatus.Insert;
        }

        public override bool Equals(object struc)
        {
            // The argument must be a boxed GraphTitleLinesStruc, because unboxing null or a value
            // of another type throws before any field is compared.
            return this.Equals((GraphTitleLinesStruc)struc);
        }



        public static bool operator ==(GraphTitleLinesStruc leftSide, GraphTitleLinesStruc rightSide)
        {
            // Both operators rely on the field-by-field Equals below, not on reference or default
            // struct equality.
            return leftSide.Equals(rightSide);
        }



        public static bool operator !=(GraphTitleLinesStruc leftSide, GraphTitleLinesStruc rightSide)
        {

            return !leftSide.Equals(rightSide);
        }


        public override string ToString()
        {
            // Always returns an empty string, so nothing about the record shows up in logs or
            // debugger text that calls ToString.
            return "";
        }


        public override int GetHashCode()
        {
            // Hands off to ValueType's hash instead of building one from the fields that Equals
            // checks.
            return base.GetHashCode();
        }

        public bool Equals(GraphTitleLinesStruc struc)
        {
            // Two line records are equal when the id, group id, location, order, label flag and
            // corp code id all match. titleId, titleCategory, status and nextInsertedId are not
            // compared.
            bool ret = true;

            if (this.graphTitleLinesId != struc.graphTitleLinesId) return false;
            if (this.graphTitleId != struc.graphTitleId) return false;
            if (this.titleLocation != struc.titleLocation) return false;
            if (this.titleOrder != struc.titleOrder) return false;
            if (this.titleLabelFlag != struc.titleLabelFlag) return false;
            if (this.corpIdCodeId != struc.corpIdCodeId) return false;
            return ret;
        }


        public int CompareTo(GraphTitleLinesStruc ls)
        {
            // CompareTo goes through Compare with this as the left side, so IComparable and
            // IComparer give the same order.
            return this.Compare(this, ls);
        }


        public int Compare(GraphTitleLinesStruc ls, GraphTitleLinesStruc rs)
        {
            // Orders by GraphTitleLinesId only. For ids 5 and 3 the result is positive, and two
            // lines with the same id compare as 0 even if their other fields differ.
            return ls.GraphTitleLinesId.CompareTo(rs.GraphTitleLinesId);
        }
    }
    #endregion
    #region GraphTitleStruc
    /// <summary>
    /// Стандартная структура для GraphTitleePT
    /// </summary>
    public struct GraphTitleStruc : IEquatable<GraphTitleStruc>, IComparer<GraphTitleStruc>, IComparable<GraphTitleStruc>
    {

        /// <summary>
        /// Record id. Clear sets it to -1, the same as graphId.
        /// </summary>
        int graphTitleId; 
        int graphId; 
        int titlesConfig;
        byte titleType;
        string titlesTopFreeText;
        string titlesBottomFreeText;
        string fontFamily;
        double fonstSize;
        System.Windows.Media.Color fontColor;
        /// <summary>
        /// A public list of this title's lines. Clear, Equals and Compare never touch it, so it
        /// keeps its contents across Clear and does not affect equality.
        /// </summary>
        public phdBaseListCl<GraphTitleLinesStruc> titleLines;
        RecordStatus status;
        /// <summary>
        /// Идентификатор записи
        /// </summary>
        public int GraphTitleId
        {
            get { return graphTitleId; }
            set { graphTitleId = value; }
        }
        /// <summary>
        /// Vдентификтор графика, для которого это заголовок
        /// </summary>
        public int GraphId
        {
            get { return graphId; }
            set { graphId = value; }
        }
        public int TitlesConfig
        {
            get { return titlesConfig; }
            set { titlesConfig = value; }
        }
        /// <summary>
        /// Тип заголовка:
        /// титулы, названия осей или свой способ
        /// </summary>
        public byte TitleType
        {
            get { return titleType; }
            set { titleType = value; }
        }
        /// <summary>
        /// Текст, который пользователь задал и должен появиться 
        /// в итоговом заголовке после всех остальных полей
        /// </summary>
        public string TitlesTopFreeText
        {
            get { return titlesTopFreeText; }
            set { titlesTopFreeText = value; }
        }
        /// <summary>
        /// Текст, который пользователь задал и должен появиться 
        /// в итоговом заголовке после всех остальных полей
        /// </summary>
        public string TitlesBottomFreeText
        {
            get { return titlesBottomFreeText; }
            set { titlesBottomFreeText = value; }
        }
        /// <summary>
        /// Шрифт, который будет применяться для текста в данном заголовке
        /// </summary>
        public string FontFamily
        {
            get { return fontFamily; }
            set { fontFamily = value; }
        }
        /// <summary>
        /// Размер шрифта, который применяется для заголовка
        /// </summary>
        public double FonstSize
        {
            get { return fonstSize; }
            set { fonstSize = value; }
        }
        /// <summary>
        /// Цвет шрифта для заголовка
        /// </summary>
        public System.Windows.Media.Color FontColor
        {
            get { return fontColor; }
            set { fontColor = value; }
        }
        /// <summary>
        /// Статус записи в справочнике
        /// </summary>
        public RecordStatus Status
        {
            get { return status; }
            set { status = value; }
        }
        /// <summary>
        /// Метод очищения структуры
        /// </summary>
        public void Clear()
        {
            // Sets both ids to -1, the three texts to string.Empty, the size to 0, the color to
            // Transparent and the status to Insert. The lines list is left as it is.
            graphTitleId = -1;
            graphId = -1;
            titlesConfig = 0;
            titleType = 0;
            titlesTopFreeText = string.Empty;
            titlesBottomFreeText = string.Empty;
            fontFamily = string.Empty;
            fonstSize = 0;
            fontColor = System.Windows.Media.Colors.Transparent;
            status = RecordStatus.Insert;
        }

        public override bool Equals(object struc)
        {
            // Unboxes the argument, so a null or a value of another type throws instead of giving
            // false.
            return this.Equals((GraphTitleStruc)struc);
        }

        public static bool operator ==(GraphTitleStruc leftSide, GraphTitleStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }



        public static bool operator !=(GraphTitleStruc leftSide, GraphTitleStruc rightSide)
        {

            return !leftSide.Equals(rightSide);
        }



        public override string ToString()
        {
            return "";
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(GraphTitleStruc struc)
        {
            // Nine fields are compared: both ids, the config, the type, the two free texts, the
            // font family, the size and the color. status and titleLines are left out.
            bool ret = true;

            if (this.graphTitleId != struc.graphTitleId) return false;
            if (this.graphId != struc.graphId) return false;
            if (this.titlesConfig != struc.titlesConfig) return false;
            if (this.titleType != struc.titleType) return false;
            // String == compares by value, but null and string.Empty still differ. A cleared
            // struct, whose texts are empty, is therefore not equal to default(GraphTitleStruc),
            // whose texts are null.
            if (this.titlesTopFreeText != struc.titlesTopFreeText) return false;
            if (this.titlesBottomFreeText != struc.titlesBottomFreeText) return false;
            if (this.fontFamily != struc.fontFamily) return false;
            // The double sizes must match exactly. A size worked out as 11.999999 is not equal to
            // 12.
            if (this.fonstSize != struc.fonstSize) return false;
            // Uses System.Windows.Media.Color's own equality operator.
            if (this.fontColor != struc.fontColor) return false;

            return ret;
        }


        public int CompareTo(GraphTitleStruc ls)
        {
            return this.Compare(this, ls);
        }


        public int Compare(GraphTitleStruc ls, GraphTitleStruc rs)
        {
            // Orders by GraphId, not by GraphTitleId. Two title records for the same graph compare
            // as 0.
            return ls.GraphId.CompareTo(rs.GraphId);
        }
    }
    #endregion

    #region TModel/Case Structs

    public struct MML_CaseProdModelLinkStruc : IEquatable<MML_CaseProdModelLinkStruc>, IComparer<MML_CaseProdModelLinkStruc>, IComparable<MML_CaseProdModelLinkStruc>
    {
        /// <summary>
        /// Both link ids start at -1 after Clear, which marks a link not yet pointed at any
        /// projection.
        /// </summary>
        int caseProductProjectionId;   
        int modelProjectionId;   
        RecordStatus status;           
        int nextInsertedId; 
                

        /// <summary>
        /// Идентификатор вывода из файла Свойства кейса из спреда
        /// </summary>
        public int CaseProductProjectionId
        {
            get { return caseProductProjectionId; }
            set { caseProductProjectionId = value; }
        }        
        /// <summary>
        /// Идентификатор прокции из файла исторического периода
        /// </summary>
        public int ModelProjectionId
        {
            get { return modelProjectionId; }
            set { modelProjectionId = value; }
        }       

        
        /// <summary>
        /// Статус записи справочника IndCorrConfigPT
        /// </summary>
        public RecordStatus Status
        {
            get { return status; }
            set { status = value; }
        }        
        
        /// <summary>
        /// Последующий ID для новой записи в справочнике
        /// </summary>
        public int NextInsertedId
        {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }

        /// <summary>
        /// Метод очищения структуры
        /// </summary>
        public void Clear()
        {      
            // Resets both projection ids to -1, the next id to 0 and the status to Insert.
            caseProductProjectionId = -1;
            modelProjectionId = -1;
            nextInsertedId = 0;
            status = RecordStatus.Insert;
        }

        public override bool Equals(object struc)
        {
            return this.Equals((MML_CaseProdModelLinkStruc)struc);
        }



        public static bool operator ==(MML_CaseProdModelLinkStruc leftSide, MML_CaseProdModelLinkStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }



        public static bool operator !=(MML_CaseProdModelLinkStruc leftSide, MML_CaseProdModelLinkStruc rightSide)
        {

            return !leftSide.Equals(rightSide);
        }


        public override string ToString()
        {        
            return "";
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(MML_CaseProdModelLinkStruc struc)
        {
            bool ret = true;            

            // A link is identified only by its two projection ids. Status and NextInsertedId do
            // not change equality.
            if (this.caseProductProjectionId != struc.caseProductProjectionId) return false;     
            if (this.modelProjectionId != struc.modelProjectionId) return false;
                     

            return ret;
        }


        public int CompareTo(MML_CaseProdModelLinkStruc ls)
        {
            return this.Compare(this, ls);
        }


        public int Compare(MML_CaseProdModelLinkStruc ls, MML_CaseProdModelLinkStruc rs)
        {
            int res = 0;
            // Sorts first by NextInsertedId, then by CaseProductProjectionId, then by
            // ModelProjectionId. For example, (next 0, case 7, model 1) and (next 0, case 7, model
            // 4) tie on the first two keys, so the model ids decide the result and it is negative.
            res = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
            if (res == 0)
            {
                res = ls.CaseProductProjectionId.CompareTo(rs.CaseProductProjectionId);
                if (res == 0)
                    res = ls.ModelProjectionId.CompareTo(rs.ModelProjectionId);
            }
            return res;
        }
    }

    /// <summary>
    /// A class, unlike the other types here. Copies share one instance unless ShallowClone is used,
    /// and null is a possible value, which the operators handle.
    /// </summary>
    public class MM_CaseCashTemplateStruc : IEquatable<MM_CaseCashTemplateStruc>, IComparer<MM_CaseCashTemplateStruc>, IComparable<MM_CaseCashTemplateStruc>
    {
        public int CaseScenarioId { get; set; }
        public int CaseCashTemplateId { get; set; }
        public int ScenarioId { get; set; }
        public int CaseId { get; set; }
        public int QualifierId { get; set; }
        public int ModelCashtemplateId { get; set; }

        /// <summary>
        /// Can be set only from inside this assembly. Compare sorts by it.
        /// </summary>
        public string TreePath { get; internal set; }

        /// <summary>
        /// Set to -1 by Clear. Code outside the assembly can read it but not set it.
        /// </summary>
        public int EndId { get; internal set; }

        public RecordStatus Status { get; set; }

        /// <summary>
        /// Calls Clear right away so that TreePath starts as an empty string, not null, before
        /// Compare ever reads it.
        /// </summary>
        public MM_CaseCashTemplateStruc()
        {
            Clear();
        }

        #region Methods

        /// <summary>
        /// Метод очищения структуры
        /// </summary>
        public void Clear()
        {
            // CaseScenarioId, CaseCashTemplateId and QualifierId are not reset here. On a new
            // object they stay 0, and on a reused object they keep their old values.
            ScenarioId = -1;
            CaseId = -1;
            ModelCashtemplateId = 0;
            TreePath = string.Empty;
            EndId = -1;
            Status = RecordStatus.Insert;
        }

        public override bool Equals(object struc)
        {
            // The as cast turns null or any other type into null, which
            // Equals(MM_CaseCashTemplateStruc) then reports as false instead of throwing.
            return Equals(struc as MM_CaseCashTemplateStruc);
        }



        public static bool operator ==(MM_CaseCashTemplateStruc leftSide, MM_CaseCashTemplateStruc rightSide)
        {
            // Two nulls are equal and a null left side equals only a null. Otherwise the typed
            // Equals runs, and it returns false for a null right side.
            if (ReferenceEquals(leftSide, null)) return ReferenceEquals(rightSide, null);
            return leftSide.Equals(rightSide);
        }



        public static bool operator !=(MM_CaseCashTemplateStruc leftSide, MM_CaseCashTemplateStruc rightSide)
        {

            // Defined through == so that the null rules above apply in the same way.
            return !(leftSide == rightSide);
        }

        
        /// <summary>
        /// Метод, который создает поверхносную копию структуры
        /// для создания ее клонов, редактируя которые, можно не
        /// затрагивать оригинал структуры
        /// </summary>
        public MM_CaseCashTemplateStruc ShallowClone()
        {
            // MemberwiseClone copies every property value into a new object. Setting a property on
            // the clone afterwards does not change the original.
            return (MM_CaseCashTemplateStruc)this.MemberwiseClone();
        }


        public override string ToString()
        {
            return "";
        }


        public override int GetHashCode()
        {
            // Overflow wraps here instead of throwing. The hash uses the same three properties as
            // Equals, so equal objects always get equal hashes.
            unchecked
            {
                int hash = 17;
                // For a cleared object (-1, -1, 0) this gives 17*31-1 = 526, then 526*31-1 =
                // 16305, then 16305*31+0 = 505455.
                hash = hash * 31 + ScenarioId;
                hash = hash * 31 + CaseId;
                hash = hash * 31 + ModelCashtemplateId;
                return hash;
            }
        }

        public bool Equals(MM_CaseCashTemplateStruc struc)
        {
            bool ret = true;

            // A null argument is never equal, which also covers the null that comes from the as
            // cast in Equals(object).
            if (ReferenceEquals(struc, null)) return false;
            if (this.ScenarioId != struc.ScenarioId) return false;
            if (this.CaseId != struc.CaseId) return false;
            if (this.ModelCashtemplateId != struc.ModelCashtemplateId) return false;

            return ret;
        }


        public int CompareTo(MM_CaseCashTemplateStruc ls)
        {
            return this.Compare(this, ls);
        }


        public int Compare(MM_CaseCashTemplateStruc ls, MM_CaseCashTemplateStruc rs)
        {
            // Orders by TreePath using string.CompareTo, which is culture-sensitive. The left
            // TreePath must not be null, because calling CompareTo on a null reference throws.
            return ls.TreePath.CompareTo(rs.TreePath);
        }

        #endregion
    }

    /// <summary>
    /// A link between a stream deck button's case property and a model deck. Unlike the projection
    /// link, its ids start at 0 after Clear, not -1.
    /// </summary>
    public struct MM_StreamDeckModelDeckStruc : IEquatable<MM_StreamDeckModelDeckStruc>, IComparer<MM_StreamDeckModelDeckStruc>, IComparable<MM_StreamDeckModelDeckStruc>
    {
        int prodStreamDeckId;
        int modelDeckId;

        RecordStatus status;

        int nextInsertedId;        

        /// <summary>
        /// Идентификатор свойства кейса, который используется в
        /// указанной кнопке на деке
        /// </summary>
        public int ProdStreamDeckId
        {
            get { return prodStreamDeckId; }
            set { prodStreamDeckId = value; }
        }

        /// <summary>
        /// Идентификатор деки модели (общая деки компании)
        /// </summary>
        public int ModelDeckId
        {
            get { return modelDeckId; }
            set { modelDeckId = value; }
        }


        /// <summary>
        /// Статус записи справочника LinkModelCaseTablePT
        /// </summary>
        public RecordStatus Status
        {
            get { return status; }
            set { status = value; }
        }


        public int NextInsertedId
        {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }


        public void Clear()
        {
            // Resets both ids and NextInsertedId to 0 and the status to Insert.
            prodStreamDeckId = 0;
            modelDeckId = 0;
            nextInsertedId = 0;
            status = RecordStatus.Insert;
        }

        public override bool Equals(object struc)
        {
            // Unboxes the argument, so null or another type throws instead of giving false.
            return this.Equals((MM_StreamDeckModelDeckStruc)struc);
        }



        public static bool operator ==(MM_StreamDeckModelDeckStruc leftSide, MM_StreamDeckModelDeckStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }



        public static bool operator !=(MM_StreamDeckModelDeckStruc leftSide, MM_StreamDeckModelDeckStruc rightSide)
        {

            return !leftSide.Equals(rightSide);
        }


        public override string ToString()
        {
            return "";
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(MM_StreamDeckModelDeckStruc struc)
        {

            bool ret = true;
            // Equality uses only the two deck ids. Status and NextInsertedId are ignored.
            if (this.prodStreamDeckId != struc.prodStreamDeckId) return false;
            if (this.modelDeckId != struc.modelDeckId) return false;

            return ret;
        }


        public int CompareTo(MM_StreamDeckModelDeckStruc ls)
        {
            return this.Compare(this, ls);
        }


        public int Compare(MM_StreamDeckModelDeckStruc ls, MM_StreamDeckModelDeckStruc rs)
        {
            // Sorts by ProdStreamDeckId, then by ModelDeckId. For (2, 9) against (2, 4) the first
            // keys tie and 9 against 4 gives a positive result. A result of 0 happens exactly when
            // Equals is true.
            int retCompr = 0;
            retCompr = ls.ProdStreamDeckId.CompareTo(rs.ProdStreamDeckId);
            if (retCompr == 0)
            {
                retCompr = ls.ModelDeckId.CompareTo(rs.ModelDeckId);
            }
            return retCompr;
        }
    }    

    

    #endregion


}
