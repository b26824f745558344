/*
 * Keeps an in-memory tree of classifications, each holding categories that in turn hold
 * subcategories, and keeps it in step with the Corp tables of a SQL database. getAll reads the
 * tree under a per-instance lock and, when in-use checking is on, also loads the category and
 * subcategory lists and sets InUse flags. The Add, delete and label-change methods only edit the
 * tree and mark record status. setAll later pushes the category tables, removes entries marked
 * Delete from memory and the database, and renumbers sort order. It then flattens the tree into
 * three DataTables for one upsert stored procedure. setById sends a single record the same way
 * without using the loaded list, and sort numbers come from database maxima and a static counter
 * shared by all instances.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Data;
    using System.Data.SqlTypes;
    using System.Linq;

    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.Common;
    using PRIVARA.EventManager;

    /// <summary>
    /// Represents a read-only list for the Classification table.
    /// ClassificationClass is derived from phdSqlBaseTableClass. phdSqlBaseTableClass is an 
    /// abstract class that contains the wherewithal to maintain a sql table for phdSql. It
    /// has supported routines for all SqlQeuryTypes enumerated Insert, Update, Select, Delete,
    /// Insert identity* and UpdateInsert. Insert identity does an insert and updates the membervariable
    /// Id to the value returned by an select scope_identity().
    /// </summary>
    public class ClassificationClass : phdSqlBaseTable<ClassificationStruc>
    {
        /// <summary>
        /// A static instance available any time. Access with: classificationClass.ClassificationClassInstance
        /// </summary>
        private static readonly ClassificationClass instance = new ClassificationClass();
        /// <summary>
        /// Shared by every instance of this class, including those made by
        /// ClassificationClassNewInstance. While it is zero, NextClassificationSortNumber reads the
        /// table maximum; any other value is simply incremented on each call.
        /// </summary>
        internal static int currentSortId = 0;

        /// <summary>
        /// Make sure you update the WorkList (old method) or the WorkStruct (new method) to contain 
        /// the most current data for the class and above. Renumber sort order may be set to renumber
        /// set on Push.
        /// </summary>
        private ClassTypesInUse inUseClass;
        /// <summary>
        /// Singleton instances of the category and subcategory tables. getAll loads CategoryList
        /// and SubCategoryList through them, setAll pushes them before the classification upsert,
        /// and AddCategory and AddSubcategory take new sort numbers from them.
        /// </summary>
        private CorpRsvClassClass rsvClass;
        private CorpRsvCategoryClass rsvCategory;

        /// <summary>
        /// Built with five columns by the constructor and kept for the life of the instance; only
        /// its rows are cleared and refilled before each upsert.
        /// </summary>
        private DataTable ClassTable;
        /// <summary>
        /// Replaced by MakeCategoryTables on every FillDataTable and setById call, so both stay
        /// null until the first of those runs.
        /// </summary>
        private DataTable rsvClassTable;
        private DataTable rsvCategoryTable;
        /// <summary>
        /// Updated by the Push call in the current instance (singelton) of classification.
        /// </summary>
        public phdBaseListCl<CorpRsvClassStruc> CategoryList;
        /// <summary>
        /// Updated by the Push call in the current instance (singeton) of classification.
        /// </summary>
        public phdBaseListCl<CorpRsvCategoryStruc> SubCategoryList;

        /// <summary>
        /// Static across all instances: getAll resets it to zero and each setAll call adds one; no
        /// other shown code reads it.
        /// </summary>
        public static int count = 0;
        /// <summary>
        /// Per-instance monitor used by reads, writes and the sort-number helpers. C# locks are
        /// reentrant, so setClass can take it again while setAll already holds it.
        /// </summary>
        private object lockObj;

        /// <summary>
        /// Created in setupSqlStatements. Supplies ClassificationId for every classification added
        /// through AddClassification and for inserted rows without an id, and RsvClassId for new
        /// categories that arrive without a positive one.
        /// </summary>
        public SequenceGenerator seqGenerator;
        /// <summary>
        /// Is the current instance of phdSqlBaseTable. Access with: ClassificationClass.ClassificationClassInstance
        /// </summary>
        public static ClassificationClass ClassificationClassInstance
        {
                // The instance behind this property is built once by the static field initializer
                // through the parameterless constructor, so it runs with in-use checking on.
                get { return instance; }                
        }

        /// <summary>
        /// Each call builds a separate object on the given DAL label. Its NoInUseCheck is set, so
        /// its getAll leaves CategoryList and SubCategoryList empty and sets no InUse flags.
        /// </summary>
        public static ClassificationClass ClassificationClassNewInstance(string dalLabel)
        {
            return new ClassificationClass(dalLabel);
        }

        /// <summary>
        /// setupSqlStatements runs first so ClassTable and seqGenerator exist before any read or
        /// write. NoInUseCheck false makes getAll load both category lists and the in-use data.
        /// </summary>
        internal ClassificationClass()
        {
            setupSqlStatements();
            lockObj = new object();
            
            rsvClass = CorpRsvClassClass.CorpRsvClassClassInstance;
            rsvCategory = CorpRsvCategoryClass.CorpRsvCategoryClassInstance;
            inUseClass = new ClassTypesInUse();
            this.NoInUseCheck = false;
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but on the DAL named by dalLabel and with
        /// NoInUseCheck set, so getAll skips the category lists and the in-use reads.
        /// </summary>
        internal ClassificationClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
            
            rsvClass = CorpRsvClassClass.CorpRsvClassClassInstance;
            rsvCategory = CorpRsvCategoryClass.CorpRsvCategoryClassInstance;
            inUseClass = new ClassTypesInUse();
            this.NoInUseCheck = true;
        }

        /// <summary>
        /// Fill the Classification list from the database. Fills in genericList.
        /// </summary>
        /// <returns>
        /// Fills genericList/workStructList with the values from the class table.
        /// </returns>
        public override phdBaseListCl<ClassificationStruc> getAll()
        {
            bool openedHere = false;
            count = 0;
            // The lock keeps another getAll or setAll on this instance from interleaving with the
            // read on the same phdAdoClass; Clear empties the current contents before the fresh
            // rows arrive.
            lock (lockObj)
            {
                this.Clear();
                try
                {
                    // openedHere records whether this call opened the connection, and the finally
                    // block hands it to CloseConn, so CloseConn can tell this case from a
                    // connection the caller already had open.
                    openedHere = OpenConn(false);

                    if (!NoInUseCheck)
                    {
                        // Both lists are read on this same phdAdoClass before the classification
                        // rows, and the reader is closed afterwards so the next command can run on
                        // the connection.
                        CategoryList = rsvClass.getAll(phdAdoClass);
                        SubCategoryList = rsvCategory.getAll(phdAdoClass);
                        phdAdoClass.CloseReader();
                    }
                    else
                    {
                        // Empty lists keep later code from meeting null. AddCategory still reads
                        // the last entry of CategoryList when it has to pick a sort number, so it
                        // needs at least one entry there.
                        CategoryList = new phdBaseListCl<CorpRsvClassStruc>();
                        SubCategoryList = new phdBaseListCl<CorpRsvCategoryStruc>();
                    }

                    PrepRead();
                    ReadRows();
                    // In-use flags are set only after all rows are read. readRows loads the used
                    // combinations, and SetInUseFlags then marks the matching entries in workList.
                    if (!NoInUseCheck)                    
                    {
                        inUseClass.readRows(phdAdoClass);
                        SetInUseFlags();
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including one from the category lists or the in-use read, is
                    // wrapped with the original kept as the inner exception.
                    throw new Exception("Unable to read the Corp.Classification tables.", e);
                }
                finally
                {
                    CloseConn(openedHere, false);
                }
            }

            return this.workList;
        }

        /// <summary>
        /// Walks every class, category and subcategory and asks inUseClass about the triple of sort
        /// numbers. A match marks all three levels, so a class is in use as soon as any one of its
        /// subcategories is. Flags are only ever set here and never cleared, and a category with no
        /// subcategories is never checked and keeps the false value it was read with.
        /// </summary>
        private void SetInUseFlags()
        {
            ClassificationStruc classStruct;
            for (int classNdx = 0; classNdx < this.workList.Count; classNdx++)
            {
                classStruct = this.workList[classNdx];
                CorpRsvClassStruc rsvStruct;
                for (int rsvNdx = 0; rsvNdx < classStruct.Categories.Count; rsvNdx++)
                {
                    rsvStruct = classStruct.Categories[rsvNdx];
                    CorpRsvCategoryStruc subStruct;
                    for (int subNdx = 0; subNdx < rsvStruct.SubCategories.Count; subNdx++)
                    {
                        subStruct = rsvStruct.SubCategories[subNdx];
                        if (inUseClass.findInUse(classStruct.ClassSortNumber, rsvStruct.RsvClassSortNumber, subStruct.RsvCatSortNumber) == true)
                        {
                            classStruct.InUse = true;
                            rsvStruct.InUse = true;
                            subStruct.InUse = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does a binary search for the element and returns the index. This call works for the data
        /// retreived from the database. All of the entris retreived from the database get the 
        /// Status flag set to UNCHANGED. 
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public int LocateClassification(ClassificationStruc struc)
        {
            int ndx = -1;
            if (this.workList == null) throw new Exception("Classification list has not been loaded.");
            // The result depends on workList being ordered the way ClassificationStruc compares,
            // as FillDataTable's Sort leaves it. Callers treat any negative value as no match.
            ndx = this.workList.BinarySearch(struc);
            return ndx;
        }

        public int LocateClassificationByLabel(ClassificationStruc struc)
        {
            int ndx = -1;
            if (this.workList == null) throw new Exception("Classification list has not been loaded.");
            // Linear scan with a case-insensitive compare, so "Oil" and "OIL" match. The first hit
            // wins, -1 means none, and list order does not matter here.
            for (int loop = 0; loop < this.workList.Count; loop++)
            {
                if (String.Compare(this.workList[loop].Label, struc.Label, true) == 0)
                {
                    ndx = loop;
                    break;
                }
            }

            return ndx;
        }

        public int LocateCategoriesByLabel(int classNdx, CategoriesStruc struc)
        {
            int ndx = -1;
            if (this.workList == null) throw new Exception("Classification list has not been loaded.");
            // classNdx is used directly as an index and is not range-checked here. Labels are
            // compared case-insensitively, and -1 means no category under that class matched.
            for (int loop = 0; loop < this.workList[classNdx].Categories.Count; loop++)
            {
                if (String.Compare(this.workList[classNdx].Categories[loop].Label, struc.Label, true) == 0)
                {
                    ndx = loop;
                    break;
                }
            }

            return ndx;
            
        }

        /// <summary>
        /// Does a binary search for the categories element and returns the index. This call works for the data
        /// retreived from the database. Assumes a valid/current ClassificationStruc.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public int LocateCategories(ClassificationStruc struc, CorpRsvClassStruc catStruc)
        {
            int catNdx = -1;
            int clsNdx = 0;

            if (this.workList == null) throw new Exception("Classification list has not been loaded.");
            // The class is found by binary search, and then its categories are scanned linearly
            // for the same RsvClassSortNumber. -1 comes back if either step fails.
            clsNdx = this.LocateClassification(struc);
            if (clsNdx >= 0)
            {
                for (int loop = 0; loop < this.workList[clsNdx].Categories.Count; loop++)
                {
                    if (catStruc.RsvClassSortNumber == this.workList[clsNdx].Categories[loop].RsvClassSortNumber)
                    {
                        catNdx = loop;
                        break;
                    }
                }
            }

            return catNdx;
        }

        /// <summary>
        /// Does a binary search for the subcategories element and returns the index. This call works for the data
        /// retreived from the database. Assumes a valid/current ClassificationStruc.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public int LocateSubCategories(ClassificationStruc struc, CorpRsvClassStruc catStruc, CorpRsvCategoryStruc subCatStruc)
        {
            int subCatNdx = -1;
            int catNdx = -1;
            int clsNdx = -1;
            if (this.workList == null) throw new Exception("Classification list has not been loaded.");
            clsNdx = this.LocateClassification(struc);
            if (clsNdx >= 0)
            {
                for (int loop = 0; loop < this.workList[clsNdx].Categories.Count; loop++)
                {
                    if (catStruc.RsvClassSortNumber == this.workList[clsNdx].Categories[loop].RsvClassSortNumber)
                    {
                        catNdx = loop;
                        break;
                    }
                }

                // The subcategories are searched only when the category was found, and they are
                // matched on RsvCatSortNumber. -1 is returned when any of the three levels is
                // missing.
                if (catNdx >= 0)
                {
                    for (int loop = 0; loop < this.workList[clsNdx].Categories[catNdx].SubCategories.Count; loop++)
                    {
                        if (subCatStruc.RsvCatSortNumber == this.workList[clsNdx].Categories[catNdx].SubCategories[loop].RsvCatSortNumber)
                        {
                            subCatNdx = loop;
                            break;
                        }
                    }
                }
            }

            return subCatNdx;
        }

        /// <summary>
        /// Add a new Classification to the data list, not necessarily to the data base.
        /// Classification Sort Number numbering starts with 1.
        /// </summary>
        /// <param name="struc"></param>
        public void AddClassification(ClassificationStruc struc)
        {
            if (struc.Label == null || struc.Label == String.Empty) throw new Exception("Attempt to add a Classification record with a missing Label.");
            // A zero or negative sort number takes the next one from NextClassificationSortNumber,
            // which either queries the database or bumps the shared static counter.
            if (struc.ClassSortNumber <= 0)
            {
                struc.ClassSortNumber = NextClassificationSortNumber();
            }

            // Replaced unconditionally, even when the caller already supplied an id.
            struc.ClassificationId = seqGenerator.NextValue;

            if (struc.Abbr == null || struc.Abbr == String.Empty)
            {
                // Labels of three or more characters give their first two characters, so "Gas"
                // becomes "Ga". A label of one or two characters gets "None".
                if (struc.Label.Length >= 3)
                {
                    struc.Abbr = struc.Label.Substring(0, 2);
                }
                else
                {
                    struc.Abbr = "None";
                }                
            }

            if (struc.Categories == null) struc.Categories = new phdBaseListCl<CorpRsvClassStruc>();
            struc.InUse = false;
            // Insert is the status AddTableRow later sends as the row action, and AlterSortNumber
            // leaves it unchanged.
            struc.Status = RecordStatus.Insert;
            // Appended at the end without re-sorting. LocateClassification's binary search relies
            // on order, and FillDataTable restores that order with Sort.
            this.workList.Add(struc);
        }

        /// <summary>
        /// Add a new Category to the data list, not necessarily to the data base.
        /// Current classification may or may not be in the data base, it is the unique id of the 
        /// record when adding a new category (IdentiyInsert is given a real value or not).
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="catStruc"></param>
        public void AddCategory(ClassificationStruc struc, CorpRsvClassStruc catStruc)
        {
            CorpRsvClassStruc newStruc = new CorpRsvClassStruc();
            int maxSortNumber;

            int ndx = -1;
            if (struc.ClassSortNumber <= 0) throw new Exception("Invalid CLassifiaction Sort Number.");
            ndx = this.LocateClassification(struc);
            // When the classification is not found, the call does nothing and reports nothing.
            if (ndx >= 0)
            {
                if (catStruc.RsvClassId <= 0)
                {
                    // The generated id is written back to catStruc as well as to the copy built
                    // below.
                    catStruc.RsvClassId = seqGenerator.NextValue;
                }

                newStruc.RsvClassId = catStruc.RsvClassId;

                // A positive sort number from the caller is kept. Otherwise rsvClass's next number
                // is used if it is larger than the sort number of the last CategoryList entry,
                // else that entry's number plus one. Example: next 5 with last 7 gives 8; next 9
                // with last 7 gives 9; next 7 with last 7 gives 8.
                if (catStruc.RsvClassSortNumber > 0)
                {
                    newStruc.RsvClassSortNumber = catStruc.RsvClassSortNumber;
                }
                else
                {
                    maxSortNumber = rsvClass.getNextSortNumber();
                    if (maxSortNumber > this.CategoryList[this.CategoryList.Count - 1].RsvClassSortNumber)
                    {
                        newStruc.RsvClassSortNumber = maxSortNumber;
                    }
                    else
                    {
                        newStruc.RsvClassSortNumber = this.CategoryList[this.CategoryList.Count - 1].RsvClassSortNumber + 1;
                    }
                }
                newStruc.Label = catStruc.Label;
                newStruc.Abbr = catStruc.Abbr;
                if (newStruc.SubCategories == null) newStruc.SubCategories = new phdBaseListCl<CorpRsvCategoryStruc>();

                // catStruc itself is not stored. Only a copy holding its id, sort number, label
                // and abbreviation, plus an empty subcategory list, is added before the class's
                // categories are sorted.
                this.workList[ndx].Categories.Add(newStruc);
                this.workList[ndx].Categories.Sort();
            }
        }

        /// <summary>
        /// Locates the category and removes it from the data list.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="catStruc"></param>
        public void deleteCategory(ClassificationStruc struc, CorpRsvClassStruc catStruc)
        {
            CorpRsvClassStruc workStruc = new CorpRsvClassStruc();
            int classNdx = -1;
            int categoryNdx = -1;
            if (struc.ClassSortNumber <= 0) throw new Exception("Invalid CLassifiaction Sort Number.");
            classNdx = this.LocateClassification(struc);
            // Nothing is removed here: entries are only marked Delete, and DeleteLinks removes
            // them and deletes the link rows during setAll. Both lookups have to succeed, because
            // the overload below uses the indexes without checking them.
            categoryNdx = LocateCategories(struc, catStruc);
            deleteCategory(classNdx, categoryNdx);
        }

        public void deleteCategory(int claNdx, int catNdx)
        {
            this.workList[claNdx].Categories[catNdx].Status = RecordStatus.Delete;
            CorpRsvClassStruc val = this.workList[claNdx].Categories[catNdx];

            // The same category is also marked in CategoryList, which is found by binary search.
            // When there is no match, only the copy in the tree is marked.
            int ndx = this.CategoryList.BinarySearch(val);
            if (ndx >= 0)
            {
                this.CategoryList[ndx].Status = RecordStatus.Delete;
            }
        }
        /// <summary>
        /// Adds the struc to the data list.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="catStruc"></param>
        /// <param name="subCatStruc"></param>
        public void AddSubcategory(ClassificationStruc struc, CorpRsvClassStruc catStruc, CorpRsvCategoryStruc subCatStruc)
        {
            CorpRsvCategoryStruc newStruc = new CorpRsvCategoryStruc();
            ClassificationStruc classificationKey = new ClassificationStruc();

            int classificationNdx;
            int categoryNdx = -1;

            // Unlike AddCategory, a missing class or category throws here instead of being
            // ignored.
            if (struc.ClassSortNumber <= 0) throw new Exception("Invalid CLassifiaction Sort Number.");
            classificationNdx = this.LocateClassification(struc);
            if (classificationNdx < 0) throw new Exception("Classification was not found.");
            categoryNdx = LocateCategories(struc, catStruc);
            if(categoryNdx < 0) throw new Exception("Category was not found.");
            newStruc.RsvCategoryId = subCatStruc.RsvCategoryId; 
            // The sort number always comes from rsvCategory and ignores any value in subCatStruc,
            // while the id is copied exactly as given.
            newStruc.RsvCatSortNumber = this.rsvCategory.getNextSortNumber(); //calling the function to update index/id
            newStruc.Label = subCatStruc.Label;
            newStruc.Abbr = subCatStruc.Abbr;
            newStruc.ShutIn = subCatStruc.ShutIn;
            newStruc.Status = RecordStatus.Insert;
            
            this.workList[classificationNdx].Categories[categoryNdx].SubCategories.Add(newStruc);
            this.workList[classificationNdx].Categories[categoryNdx].SubCategories.Sort();
        }

        /// <summary>
        /// Locates the struc and removes it from the datalist.
        /// </summary>
        /// <param name="subCatStruc"></param>
        /// <param name="catStruc"></param>
        /// <param name="struc"></param>
        public void deleteSubcategory(ClassificationStruc struc, CorpRsvClassStruc catStruc, CorpRsvCategoryStruc subCatStruc)
        {
            int classNdx;
            int categoryNdx = -1;
            int subCategoryNdx = -1;
            if (struc.ClassSortNumber <= 0) throw new Exception("Invalid CLassifiaction Sort Number.");
            classNdx = this.LocateClassification(struc);
            categoryNdx = LocateCategories(struc, catStruc);
            // The three lookups run separately, each repeating the class binary search. All of
            // them must succeed, because the int overload indexes without checks.
            subCategoryNdx = LocateSubCategories(struc, catStruc, subCatStruc);

            deleteSubcategory(classNdx, categoryNdx, subCategoryNdx);
            // subCategoryNdx is reused for the position in SubCategoryList, where the matching
            // entry is also marked Delete if the binary search finds it.
            subCategoryNdx = SubCategoryList.BinarySearch(subCatStruc);
            if (subCategoryNdx >= 0)
            {
                this.SubCategoryList[subCategoryNdx].Status = RecordStatus.Delete;
            }
        }
        public void deleteSubcategory(int claNdx, int catNdx, int subCatNdx)
        {
            this.workList[claNdx].Categories[catNdx].SubCategories[subCatNdx].Status = RecordStatus.Delete;
        }

        /// <summary>
        /// Merge the Categoies and Subcategories into Classification. Then resolv UpsertList against the DataList
        /// to make sure that Classification only implements Id's that are current and has UPDATE, INSERT or DEKETE 
        /// flags on them. The DataList uses the DeletedLists to make sure the database is updated with current Id's.
        /// Merge, Resolv, Push to Master, Push to Dal, refresh.
        /// </summary>
        public override void setAll()
        {
            setAll(false);
        }

        public void setAll(bool classOnly)
        {
            ClassificationStruc poll = new ClassificationStruc();
            bool openedHere = false;
            count++;
            lock (lockObj)
            {
                try
                {
                    // set the three indedependent lists.
                    if (classOnly == false)
                    {
                        // Unless classOnly is set, the category and subcategory tables each push
                        // their own pending changes first, and only when they hold rows. Both
                        // pushes run before this instance opens its connection.
                        if (this.rsvClass.Count > 0)
                        {
                            this.rsvClass.setAll();
                        }

                        if (this.rsvCategory.Count > 0)
                        {
                            this.rsvCategory.setAll();
                        }
                    }

                    openedHere = OpenConn(false);
                    // Deletes run first: DeleteLinks drops Delete-status entries at every level,
                    // together with their rows and links, and then setClass sends what remains in
                    // one upsert.
                    DeleteLinks();
                    setClass();
                }
                catch (Exception e)
                {
                    // TransactionError is raised on phdAdoClass before the exception is wrapped
                    // and rethrown; CloseConn still runs in the finally block.
                    phdAdoClass.TransactionError = true;
                    throw new Exception("Update for Classification tables failed.", e);
                }
                finally
                {
                    CloseConn(openedHere, false);
                }
            }
        }

        private void setClass()
        {
            lock(lockObj)
            {
                try
                {
                    // The order matters. Key deletes come first, then renumbering, then the
                    // DataTables are filled from the renumbered and sorted list, and only then are
                    // the three tables bound as table-valued parameters to the upsert.
                    this.DeleteByPk();
                    this.AlterSortNumber();
                    FillDataTable();
                    PhdAdoClass.clearParameters();
                    PhdAdoClass.AddTableParameterByType("InTable", "corp.ClassificationType", this.ClassTable);
                    PhdAdoClass.AddTableParameterByType("inCatLinks", "Corp.CatSubCatLabelType", this.rsvClassTable);
                    PhdAdoClass.AddTableParameterByType("inSubCatLinks", "Corp.CatSubCatLabelType", this.rsvCategoryTable);
                    PhdAdoClass.AddOutputParameter<int>("autoId");
                    PhdAdoClass.CmdType = CommandType.StoredProcedure;
                    PhdAdoClass.CmdText = "corp.Upsert_Classification";
                    PhdAdoClass.ExecuteNonQuery();
                }
                catch(Exception e)
                {
                    phdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }
            }
        }
        /// <summary>
        /// Renumbers the sort order to keep plots in same order as the list.
        /// Records that are not new are flagged as updated.
        /// </summary>
        private void AlterSortNumber()
        {
            // Example: three classes with sort numbers 3, 7 and 9 become 1, 2 and 3 in current
            // list order, before FillDataTable sorts. Every row not marked Insert becomes Change,
            // so the upsert rewrites all stored rows.
            for (int loop = 0; loop < this.workList.Count; loop++)
            {
                this.workList[loop].ClassSortNumber = loop + 1;
                if (this.workList[loop].Status != RecordStatus.Insert) this.workList[loop].Status = RecordStatus.Change;
            }
        }

        private void DeleteLinks()
        {
            // Each pass walks backwards so RemoveAt does not shift entries still to be visited.
            // Classes with a positive id are deleted in the database; entries without one are only
            // dropped from the list.
            for (int loop = this.workList.Count - 1; loop >= 0; loop--)
            {
                if (this.workList[loop].Status == RecordStatus.Delete)
                {
                    if (this.workList[loop].ClassificationId > 0) this.deleteClassification(this.workList[loop].ClassificationId);
                    this.workList.RemoveAt(loop);
                }
            }
            // The deleted list of each level is cleared once its pass has finished.
            this.workList.DeletedList.Clear();

            for (int clsLoop = this.workList.Count - 1; clsLoop >= 0; clsLoop--)
            {
                for (int rsvLoop = this.workList[clsLoop].Categories.Count - 1; rsvLoop >= 0; rsvLoop--)
                {
                    if (this.workList[clsLoop].Categories[rsvLoop].Status == RecordStatus.Delete)
                    {
                        // A link row is deleted only when both the class and the category carry
                        // positive ids. The category leaves the list in either case.
                        if (this.workList[clsLoop].ClassificationId > 0 && this.workList[clsLoop].Categories[rsvLoop].RsvClassId > 0) deleteClassLink(this.workList[clsLoop].ClassificationId, this.workList[clsLoop].Categories[rsvLoop].RsvClassId);
                        this.workList[clsLoop].Categories.RemoveAt(rsvLoop);
                    }
                 }
                this.workList[clsLoop].Categories.DeletedList.Clear();
           }

            for (int clsLoop = this.workList.Count - 1; clsLoop >= 0; clsLoop--)
            {
                for (int rsvLoop = this.workList[clsLoop].Categories.Count - 1; rsvLoop >= 0; rsvLoop--)
                {
                    for (int catLoop = this.workList[clsLoop].Categories[rsvLoop].SubCategories.Count - 1; catLoop >= 0; catLoop--)
                    {
                        if (this.workList[clsLoop].Categories[rsvLoop].SubCategories[catLoop].Status == RecordStatus.Delete)
                        {
                            // The link delete runs only when all three ids are positive. The
                            // subcategory is removed from the list either way.
                            if (this.workList[clsLoop].ClassificationId > 0 && this.workList[clsLoop].Categories[rsvLoop].RsvClassId > 0 && this.workList[clsLoop].Categories[rsvLoop].SubCategories[catLoop].RsvCategoryId > 0)
                                deleteClassCatLink(this.workList[clsLoop].ClassificationId, this.workList[clsLoop].Categories[rsvLoop].RsvClassId, this.workList[clsLoop].Categories[rsvLoop].SubCategories[catLoop].RsvCategoryId);
                            this.workList[clsLoop].Categories[rsvLoop].SubCategories.RemoveAt(catLoop);
                        }
                    }
                    this.workList[clsLoop].Categories[rsvLoop].SubCategories.DeletedList.Clear();
                }
            }
        }
        private void UpdateLabelChanges()
        {
            for (int rsvNdx = 0; rsvNdx < this.CategoryList.Count; rsvNdx++)
            {
                for (int clsNdx = 0; clsNdx < this.workList.Count; clsNdx++)
                {
                    for (int ctgNdx = 0; ctgNdx < this.workList[clsNdx].Categories.Count; ctgNdx++)
                    {
                        if (this.CategoryList[rsvNdx].RsvClassId == this.workList[clsNdx].Categories[ctgNdx].RsvClassId)
                        {
                            this.workList[clsNdx].Categories[ctgNdx].Label = this.CategoryList[rsvNdx].Label;
                        }
                    }
                }
            }

            for (int rsvNdx = 0; rsvNdx < this.SubCategoryList.Count; rsvNdx++)
            {
                for (int clsNdx = 0; clsNdx < this.workList.Count; clsNdx++)
                {
                    for (int ctgNdx = 0; ctgNdx < this.workList[clsNdx].Categories.Count; ctgNdx++)
                    {
                        for (int subNdx = 0; subNdx < this.workList[clsNdx].Categories[ctgNdx].SubCategories.Count; subNdx++)
                        {
                            if (this.SubCategoryList[rsvNdx].RsvCategoryId == this.workList[clsNdx].Categories[ctgNdx].SubCategories[subNdx].RsvCategoryId)
                            {
                                this.workList[clsNdx].Categories[ctgNdx].SubCategories[subNdx].Label = this.SubCategoryList[rsvNdx].Label;
                            }
                        }
                    }
                }
            }
        }
        public void CategoryLabelChange(string oldLabel, string newLabel)
        {
            for (int clsNdx = 0; clsNdx < this.workList.Count; clsNdx++)
            {
                for (int ctgNdx = 0; ctgNdx < this.workList[clsNdx].Categories.Count; ctgNdx++)
                {
                    // Matching is case-insensitive across every classification, so renaming "Oil"
                    // also renames "OIL" elsewhere, and each renamed category is marked Change.
                    if (String.Compare(this.workList[clsNdx].Categories[ctgNdx].Label, oldLabel, true) == 0)
                    {
                        this.workList[clsNdx].Categories[ctgNdx].Label = newLabel;
                        this.workList[clsNdx].Categories[ctgNdx].Status = RecordStatus.Change;
                    }
                }
            }
        }

        public void SubcategoryLabelChange(string oldLabel, string newLabel)
        {
            for (int clsNdx = 0; clsNdx < this.workList.Count; clsNdx++)
            {
                for (int ctgNdx = 0; ctgNdx < this.workList[clsNdx].Categories.Count; ctgNdx++)
                {
                    for (int subNdx = 0; subNdx < this.workList[clsNdx].Categories[ctgNdx].SubCategories.Count; subNdx++)
                    {
                        // Same rule for subcategories: every case-insensitive match under any
                        // category is renamed and marked Change.
                        if (String.Compare(this.workList[clsNdx].Categories[ctgNdx].SubCategories[subNdx].Label, oldLabel, true) == 0)
                        {
                            this.workList[clsNdx].Categories[ctgNdx].SubCategories[subNdx].Label = newLabel;
                            this.workList[clsNdx].Categories[ctgNdx].SubCategories[subNdx].Status = RecordStatus.Change;
                        }
                    }
                }
            }
        }
        private void FillDataTable()
        {
            // ClassTable keeps its columns and loses only its rows, while the two link tables are
            // rebuilt from scratch by MakeCategoryTables.
            this.ClassTable.Rows.Clear();
            // Sorting first makes the row order, and so the sort index passed to AddTableRow,
            // follow the list's comparison order.
            this.workList.Sort();
            MakeCategoryTables();
            ClassificationStruc classificationStruc;
            for (int clsNdx = 0; clsNdx < this.workList.Count; clsNdx++)
            {
                classificationStruc = base.WorkList[clsNdx];
                this.AddTableRow(classificationStruc, clsNdx + 1); // pass a non-zero to protect from the PhdAdoClass
                if (classificationStruc.Categories == null) classificationStruc.Categories = new phdBaseListCl<CorpRsvClassStruc>();
                // A class with no categories gets one from the database through
                // AddMissingCategory, so every class sends at least one link row; subcategories
                // get the same treatment below.
                if (classificationStruc.Categories.Count < 1)
                {
                    AddMissingCategory(classificationStruc);
                }

                for (int tableNdx = 0; tableNdx < classificationStruc.Categories.Count; tableNdx++)
                {
                    // Link rows pair labels rather than ids. The category row index restarts at 1
                    // for each class, so the same index appears under different classes.
                    AddCategoryRow(tableNdx + 1, classificationStruc.Label, classificationStruc.Categories[tableNdx].Label);
                    if (classificationStruc.Categories[tableNdx].SubCategories == null) classificationStruc.Categories[tableNdx].SubCategories = new phdBaseListCl<CorpRsvCategoryStruc>();
                    if (classificationStruc.Categories[tableNdx].SubCategories.Count < 1)
                    {
                        AddMissingSubCategory(classificationStruc.Categories[tableNdx]);
                    }

                    for (int subTableNdx = 0; subTableNdx < classificationStruc.Categories[tableNdx].SubCategories.Count; subTableNdx++)
                    {
                        // The index is category index + subcategory index + 1 + class index.
                        // Example: class index 1, category index 2 and subcategory index 0 give 4,
                        // and different positions can produce the same value.
                        AddSubCategoryRow(tableNdx + subTableNdx + 1 + clsNdx, classificationStruc.Categories[tableNdx].Label, classificationStruc.Categories[tableNdx].SubCategories[subTableNdx].Label);
                    }
                }
            }
        }

        private void AddMissingCategory(ClassificationStruc struc)
        {
            CorpRsvClassStruc missing = new CorpRsvClassStruc();

            // Runs on the connection that setAll already opened, between building table rows.
            phdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.AddMissingCategory";
            PhdAdoClass.ExecuteReader();

            // Every row read overwrites the same object, so only the last row's values remain.
            // With no rows, the category added is a fresh empty object.
            while (PhdAdoClass.Read())
            {
                missing.RsvClassId = PhdAdoClass.GetInt32(0);
                missing.Label = PhdAdoClass.GetString(1).Trim();
                missing.Abbr = PhdAdoClass.GetString(2).Trim();
                missing.Status = RecordStatus.Change;
                missing.InUse = false;
            }

                struc.Categories.Add(missing);
            // The reader is closed so the next command can run on the same connection.
            PhdAdoClass.CloseReader();
        }
        private void AddMissingSubCategory(CorpRsvClassStruc rsvStruc)
        {
            CorpRsvCategoryStruc missing = new CorpRsvCategoryStruc();

            phdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.AddMissingSubCategory";
            PhdAdoClass.ExecuteReader();

            // Mirrors AddMissingCategory for a single category: the last row read wins, and its
            // status is Change rather than Insert.
            while (PhdAdoClass.Read())
            {
                missing.RsvCategoryId = PhdAdoClass.GetInt32(0);
                missing.Label = PhdAdoClass.GetString(1).Trim();
                missing.Abbr = PhdAdoClass.GetString(2).Trim();
                missing.Status = RecordStatus.Change;
                missing.InUse = false;
            }

            rsvStruc.SubCategories.Add(missing);
            PhdAdoClass.CloseReader();
        }
        private void AddCategoryRow(int ndx, string classLabel, string categoryLabel)
        {
            // Column order follows MakeCategoryTables: row index, then classification label, then
            // category label.
            DataRow row = this.rsvClassTable.NewRow();
            row[0] = ndx;
            row[1] = classLabel;
            row[2] = categoryLabel;
            this.rsvClassTable.Rows.Add(row);
        }

        private void AddSubCategoryRow(int ndx, string rsvClassLabel, string SubCategoryLabel)
        {
            // Column order follows MakeCategoryTables: row index, then category label, then
            // subcategory label.
            DataRow row = this.rsvCategoryTable.NewRow();
            row[0] = ndx;
            row[1] = rsvClassLabel;
            row[2] = SubCategoryLabel;
            this.rsvCategoryTable.Rows.Add(row);
        }

        private void MakeCategoryTables()
        {
            // Both tables share one three-column layout, an Id followed by two labels, which
            // matches their use with the same table type Corp.CatSubCatLabelType.
            this.rsvClassTable = new DataTable();
            DataColumn col = new DataColumn("Id", Type.GetType("System.Int32"));
            this.rsvClassTable.Columns.Add(col);
            col = new DataColumn("ClassificationLabel", Type.GetType("System.String"));
            this.rsvClassTable.Columns.Add(col);
            col = new DataColumn("RsvClassLabel", Type.GetType("System.String"));
            this.rsvClassTable.Columns.Add(col);
            this.rsvCategoryTable = new DataTable();
            col = new DataColumn("Id", Type.GetType("System.Int32"));
            this.rsvCategoryTable.Columns.Add(col);
            col = new DataColumn("RsvClassLabel", Type.GetType("System.String"));
            this.rsvCategoryTable.Columns.Add(col);
            col = new DataColumn("RsvCatLabel", Type.GetType("System.String"));
            this.rsvCategoryTable.Columns.Add(col);

        }
        /// <summary>
        /// The row action indicator is used by the upsert stored procedure to determin what action
        /// it whould perform.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="ndx"></param>
        private void AddTableRow(ClassificationStruc struc, int ndx)
        {
            // New records without a positive id get one here. This covers setById, where
            // AddClassification may never have been called.
            if (struc.Status == RecordStatus.Insert && struc.ClassificationId <= 0)
            {
                struc.ClassificationId = seqGenerator.NextValue;
            }

            DataRow row = this.ClassTable.NewRow();
            row.SetField<int>(0, struc.ClassificationId);
            // A zero or negative ndx falls back to NextClassificationSortNumber. FillDataTable
            // always passes a positive ndx, but setById passes the struc's own sort number.
            if (ndx <= 0) ndx = NextClassificationSortNumber();
            row.SetField<int>(1, ndx);
            row.SetField<string>(2, struc.Label);
            row.SetField<string>(3, struc.Abbr);

            // Row action mapping: Insert and Delete are sent as they are, and every other status
            // is sent as Change. Column indexes 0 to 4 follow buildTableSchema.
            if (struc.Status != RecordStatus.Insert && struc.Status != RecordStatus.Delete)
            {
                row.SetField<int>(4, (int)RecordStatus.Change);
            }
            else
            {
                row.SetField<int>(4, (int)struc.Status);
            }
            
            this.ClassTable.Rows.Add(row);
        }

        /// <summary>
        /// Remove the structures from the Workinglist one by one.
        /// </summary>
        private void DeleteByPk()
        {
            StringBuilder sb = new StringBuilder();
            // Ids are collected from the deleted list and from any entry still marked Delete, and
            // those entries are removed from workList as they are collected. Example: ids 4 and 9
            // give the string "4, 9".
            for (int loop = 0; loop < this.workList.DeletedList.Count; loop++)
            {
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(this.workList.DeletedList[loop].ClassificationId.ToString());
            }

            for (int loop = this.workList.Count - 1; loop >= 0; loop--)
            {
                if (this.workList[loop].Status == RecordStatus.Delete)
                {
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append(this.workList[loop].ClassificationId.ToString());
                    this.workList.RemoveAt(loop);
                }
            }

            // delete all
            if (sb.Length > 0)
            {
                // All collected ids go into one statement as a single string parameter that is
                // split by dbo.DelimitedSplit, and nothing is sent when no ids were found.
                phdAdoClass.clearParameters();
                phdAdoClass.CmdType = CommandType.Text;
                phdAdoClass.AddInputParameter<string>("idStr", sb.ToString());
                phdAdoClass.CmdText = @"
delete from Corp.Classification
  from Corp.Classification t 
  inner join dbo.DelimitedSplit(@idStr, ',') ds on 
    ds.Item = t.ClassificationId; ";
                phdAdoClass.ExecuteNonQuery();
            }
        }

        private void deleteClassification(int classId)
        {
            // Removes one Corp.Classification row by id on the connection that is already open.
            phdAdoClass.clearParameters();
            phdAdoClass.AddInputParameter<int>("inClassId", classId);
            phdAdoClass.CmdType = CommandType.Text;
            phdAdoClass.CmdText = @"delete from corp.classification 
            where (@inClassId = classificationId);";
            phdAdoClass.ExecuteNonQuery();
        }

        private void deleteClassLink(int classId, int catId)
        {
            // Removes the link row joining this classification to this category.
            phdAdoClass.clearParameters();
            phdAdoClass.AddInputParameter<int>("inClassId", classId);
            phdAdoClass.AddInputParameter<int>("inCatId", catId);
            phdAdoClass.CmdType = CommandType.Text;
            phdAdoClass.CmdText = @"delete from corp.MM_ClassToCategory 
            where (@inClassId = ClassificationId and RsvClassId = @inCatId);";
            phdAdoClass.ExecuteNonQuery();

        }

        private void deleteClassCatLink(int classId, int catId, int subCatId)
        {
            // Removes the link rows for this category and subcategory pair from
            // corp.MM_CategoryToSubCat.
            phdAdoClass.clearParameters();
            phdAdoClass.AddInputParameter<int>("inCatId", catId);
            phdAdoClass.AddInputParameter<int>("inSubCatId", subCatId);
            phdAdoClass.CmdType = CommandType.Text;
            phdAdoClass.CmdText = @"delete from corp.MM_CategoryToSubCat
            where (RsvClassId = @inCatId and RsvCategoryId = @inSubCatId);";
            phdAdoClass.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets a single record using the given structure only. The {Class, Category, Subcategory} structures that 
        /// belong to the ClassificationStuc should be self consistent. The setById will update or insert
        /// to the database. The given ClassificationStruc is self 
        /// sufficient and does NOT depend on a getAll.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override ClassificationStruc setById(ClassificationStruc struc)
        {
            bool openedHere = false;

            lock (lockObj)
            {
                // Works only from the given struc and leaves workList untouched: ClassTable gets
                // one row, and the link tables are rebuilt from the struc's categories.
                this.ClassTable.Rows.Clear();
                this.AddTableRow(struc, struc.ClassSortNumber);
                MakeCategoryTables();
                if (struc.Categories != null)
                {
                    for (int rsvNdx = 0; rsvNdx < struc.Categories.Count; rsvNdx++)
                    {
                        AddCategoryRow(rsvNdx + 1, struc.Label, struc.Categories[rsvNdx].Label);
                        // Each category here must have a non-null SubCategories list. Subcategory
                        // row indexes restart at 1 for each category, unlike the formula in
                        // FillDataTable.
                        for (int subNdx = 0; subNdx < struc.Categories[rsvNdx].SubCategories.Count; subNdx++)
                        {
                            AddSubCategoryRow(subNdx + 1, struc.Categories[rsvNdx].Label, struc.Categories[rsvNdx].SubCategories[subNdx].Label);
                        }
                    }
                }

                try
                {
                    openedHere = OpenConn(false);
                    // Worklist may subscript after list becomes sorted after insert.
                    phdAdoClass.clearParameters();
                    phdAdoClass.AddTableParameterByType("InTable", "corp.ClassificationType", this.ClassTable);
                    phdAdoClass.AddTableParameterByType("inCatLinks", "Corp.CatSubCatLabelType", this.rsvClassTable);
                    phdAdoClass.AddTableParameterByType("inSubCatLinks", "Corp.CatSubCatLabelType", this.rsvCategoryTable);
                    phdAdoClass.AddOutputParameter<int>("autoId");
                    // autoId was added last, so its position is the parameter count minus one, and
                    // the value read from it becomes the struc's ClassificationId.
                    struc.ClassificationId = phdAdoClass.ExecuteNonQueryOut("corp.Upsert_Classification", CommandType.StoredProcedure, phdAdoClass.Command.Parameters.Count -1);
                }
                catch (Exception e)
                {
                    phdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }
                finally
                {
                    CloseConn(openedHere, false);
                }
            }

            return struc;
        }
        /// <summary>
        /// Should do an upsert to the Classification table.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="ado"></param>
        /// <returns></returns>
        public ClassificationStruc setById(ClassificationStruc struc, IPhdAdo ado)
        {
            // phdAdoClass is swapped for the caller's object for the length of the call and then
            // put back, so the upsert runs through the caller's ado object.
            IPhdAdo a = phdAdoClass;
            phdAdoClass = ado;
            ClassificationStruc result = this.setById(struc);
            phdAdoClass = a;
            return result;
        }

        #region read functions
        /// <summary>
        /// Reads the PRMS labels lable.class category.subcategory
        /// </summary>
        /// <returns></returns>
        public List<ClassificationLabels> getPRMSLabels()
        {
            bool openedHere = false;
            List<ClassificationLabels> labels = new List<ClassificationLabels>();
            ClassificationLabels clStruc;
            List<categoryLabel> cat = null;
            categoryLabel cStruc;
            List<subcategoryLabel> sCat = null;
            subcategoryLabel ssStruc;

            int clsId;
            int oldClsId = -1;
            int catId;
            int oldCatId = -1;
            int ssId;
            int oldSSId = -1;
            this.phdAdoClass.clearParameters();
            this.phdAdoClass.CmdType = CommandType.StoredProcedure;
            this.phdAdoClass.CmdText = "Corp.read_ClassificationLabels";
            try
            {
                openedHere = this.OpenConn(false);
                this.phdAdoClass.ExecuteReader();

                // Rows are grouped by change of id, so they must arrive ordered by class, then
                // category, then subcategory. Example: (1,10,100), (1,10,101), (1,11,100),
                // (2,10,100) give class 1 with category 10 holding 100 and 101 and category 11
                // holding 100, then class 2 with category 10 holding 100.
                while (phdAdoClass.Read())
                {
                    clsId = this.phdAdoClass.GetInt32(0);
                    // A new class resets the category and subcategory trackers, so a category id
                    // repeated under a new class still starts a new entry.
                    if (clsId != oldClsId)
                    {
                        clStruc = new ClassificationLabels();
                        // The sortOrderNumber fields at each level take the values of the id
                        // columns.
                        clStruc.sortOrderNumber = clsId;
                        clStruc.label = this.phdAdoClass.GetString(1).Trim();
                        clStruc.categories = new List<categoryLabel>();
                        labels.Add(clStruc);
                        oldClsId = clsId;
                        cat = clStruc.categories;
                        oldCatId = -1;
                        oldSSId = -1;
                    }
                    catId = this.phdAdoClass.GetInt32(2);
                    if (catId != oldCatId)
                    {
                        cStruc = new categoryLabel();
                        cStruc.sortOrderNumber = this.phdAdoClass.GetInt32(2);
                        cStruc.label = this.phdAdoClass.GetString(3).Trim();
                        cStruc.subcategories = new List<subcategoryLabel>();
                        cat.Add(cStruc);
                        sCat = cStruc.subcategories;
                        oldCatId = catId;
                        oldSSId = -1;
                    }

                    ssId = this.phdAdoClass.GetInt32(4);
                    if (ssId != oldSSId)
                    {
                        ssStruc = new subcategoryLabel();
                        ssStruc.sortOrderNumber = this.phdAdoClass.GetInt32(4);
                        ssStruc.label = this.phdAdoClass.GetString(5).Trim();
                        sCat.Add(ssStruc);
                        oldSSId = ssId;
                    }

                }
            }
            catch (Exception e)
            {
                throw new Exception("Unable to read the PRMS Labels.", e);
            }
            finally
            {
                CloseConn(openedHere, false);
            }

            return labels;
        }

        private void PrepRead()
        {
            phdAdoClass.clearParameters();
            // Rows are filtered by the current user's PRMS qualifier id. The command is only
            // prepared here and is executed later by ReadRows.
            phdAdoClass.AddInputParameter<int>("inQualifierId", CurrentUserClass.Instance.PRMSQualifierId);
            phdAdoClass.CmdType = CommandType.StoredProcedure;
            phdAdoClass.CmdText = "Corp.read_Classification";
        }

        /// <summary>
        /// Reads the full rows of classifications with their categories and subcategories.
        /// </summary>
        private void ReadRows()
        {
            phdAdoClass.ExecuteReader();
            PrimeOrdinals(false);


            bool hasMoreRows;
            CorpRsvClassStruc rsvClassStruct;
            int sortOrderNumber = 0;
            int rsvClassSortOrderNumber = 0;
            phdBaseListCl<CorpRsvClassStruc> rsvClassList = null;
            CorpRsvCategoryStruc subStruct;
            phdBaseListCl<CorpRsvCategoryStruc> subClassList = null;
            int readSortOrderNumber;
            int readCategorySortOrderNumber;
            hasMoreRows = phdAdoClass.Read();
            while (hasMoreRows == true)
            {
                readSortOrderNumber = phdAdoClass.GetInt32(classificationConst.ClassSortNumberPos);
                // A new class starts whenever ClassSortNumber differs from the previous row, so
                // each class's rows must be contiguous. Because tracking starts at 0, a first row
                // with sort number 0 would not start a class.
                if (readSortOrderNumber != sortOrderNumber)
                {
                    fillWorkStruct();
                    workList.AddFromRead(this.workStruct);
                    sortOrderNumber = readSortOrderNumber;
                    // -1 forces the next category check to start a new category under the new
                    // class.
                    rsvClassSortOrderNumber = -1;
                    // Later rows are added to the Categories list of the struc just passed to
                    // AddFromRead.
                    rsvClassList = workStruct.Categories;
                }
                // Categories are grouped by the value in the category id column.
                readCategorySortOrderNumber = phdAdoClass.GetInt32(classificationConst.CategoriesIdPos);
                if (readCategorySortOrderNumber != rsvClassSortOrderNumber)
                {
                    rsvClassStruct = this.FillCategoriesStruct();
                    // A category whose id reads -2 is not added, and the tracked category is left
                    // as it was.
                    if (rsvClassStruct.RsvClassId != -2)
                    {
                        rsvClassList.AddFromRead(rsvClassStruct);
                        rsvClassSortOrderNumber = readCategorySortOrderNumber;
                        subClassList = rsvClassStruct.SubCategories;
                    }
                }
                // Every row yields a subcategory candidate, which is added to the current
                // category's list unless its id reads -2.
                subStruct = this.FillSubCategoriesStruct();
                if (subStruct.RsvCategoryId != -2)
                {
                    subClassList.AddFromRead(subStruct);
                }
                hasMoreRows = phdAdoClass.Read();
            }
        }
        private void ReadRowsClassification()
        {
            phdAdoClass.ExecuteReader();
            PrimeOrdinals(true);


            bool hasMoreRows;
            hasMoreRows = phdAdoClass.Read();
            while (hasMoreRows == true)
            {
                this.fillWorkStruct();
                workList.AddFromRead(this.workStruct);
                hasMoreRows = phdAdoClass.Read();
            }
        }

        protected override void fillWorkStruct()
        {
            // A new object is made for each class so that structs already added are not
            // overwritten. InUse starts false and may later be raised by SetInUseFlags.
            this.workStruct = new ClassificationStruc();
            this.workStruct.ClassificationId = phdAdoClass.GetInt32(classificationConst.ClassificationIdPos);
            this.workStruct.ClassSortNumber = phdAdoClass.GetInt32(classificationConst.ClassSortNumberPos);
            this.workStruct.Label = phdAdoClass.GetString(classificationConst.LabelPos).Trim();
            this.workStruct.Abbr = phdAdoClass.GetString(classificationConst.AbbrPos).Trim();
            this.workStruct.InUse = false;
            this.workStruct.Categories = new phdBaseListCl<CorpRsvClassStruc>();
        }

        protected CorpRsvClassStruc FillCategoriesStruct()
        {
            return new CorpRsvClassStruc()
            {
                RsvClassId = phdAdoClass.GetInt32(classificationConst.CategoriesIdPos),
                Label = phdAdoClass.GetString(classificationConst.CategoriesLabelPos).Trim(),
                Abbr = phdAdoClass.GetString(classificationConst.CategoriesAbbrPos).Trim(),
                RsvClassSortNumber  = phdAdoClass.GetInt32(classificationConst.CategoriesSortNumberPos),
                InUse = false,
                ClassificationLabel = phdAdoClass.GetString(classificationConst.CategoriesLabelPos).Trim(),
                SubCategories = new phdBaseListCl<CorpRsvCategoryStruc>()
            };
        }

        internal CorpRsvCategoryStruc FillSubCategoriesStruct()
        {
            return new CorpRsvCategoryStruc()
            {
                RsvCategoryId = phdAdoClass.GetInt32(classificationConst.SubCategoriesIdPos),
                Label = phdAdoClass.GetString(classificationConst.SubCategoriesLabelPos).Trim(),
                Abbr = phdAdoClass.GetString(classificationConst.SubCategoriesAbbrPos).Trim(),
                RsvCatSortNumber = phdAdoClass.GetInt32(classificationConst.SubCatSortNumberPos),
                InUse = false
            };
        }
        private void PrimeOrdinals(bool justclass = false)
        {
            // Column positions are looked up by name once per result set and kept in
            // classificationConst for the Fill methods. justclass skips the category and
            // subcategory columns.
            classificationConst.ClassificationIdPos = phdAdoClass.GetOrdinal("cla_ClassificationId");
            classificationConst.ClassSortNumberPos = phdAdoClass.GetOrdinal("cla_ClassSortNumber");
            classificationConst.LabelPos = phdAdoClass.GetOrdinal("cla_Label");
            classificationConst.AbbrPos = phdAdoClass.GetOrdinal("cla_Abbr");

            if(!justclass)
            {
                classificationConst.CategoriesIdPos = phdAdoClass.GetOrdinal("cat_RsvClassId");
                classificationConst.CategoriesSortNumberPos = phdAdoClass.GetOrdinal("cat_RsvClassSortNumber");
                classificationConst.CategoriesLabelPos = phdAdoClass.GetOrdinal("Cat_Label");
                classificationConst.CategoriesAbbrPos = phdAdoClass.GetOrdinal("Cat_Abbr");
                classificationConst.SubCategoriesIdPos = phdAdoClass.GetOrdinal("SubCat_RsvCategoryId");
                classificationConst.SubCatSortNumberPos = phdAdoClass.GetOrdinal("SubCat_RsvCatSortNumber");
                classificationConst.SubCategoriesLabelPos = phdAdoClass.GetOrdinal("SubCat_Label");
                classificationConst.SubCategoriesAbbrPos = phdAdoClass.GetOrdinal("SubCat_Abbr");
                classificationConst.SubCategoryShutInPos = phdAdoClass.GetOrdinal("subcat_ShutIn");
            }
        }
        #endregion read functions
        #region Utility public functions.
        /// <summary>
        /// Gets the next available sort number. The database view must be up to date.
        /// Do this by sorting doing a getAll first. Set CurrentSortId to zero and this function
        /// goes to the database to get the max catId and adds one. If catId is > 0 then the function
        /// increments the catId by 1.
        /// </summary>
        /// <returns></returns>
        public int NextClassificationSortNumber()
        {
            string cmdText;
            int id;
            bool openedHere = false;
            cmdText = "select max(cla.ClassSortNumber) from corp.Classification cla;";

            // get a fresh value from the DB.
            if (currentSortId == 0)
            {
                // The first call reads the table maximum and adds one, and later calls just
                // increment the static counter without asking the database. Example: a maximum of
                // 7 gives 8, then 9 and 10 on the next calls.
                this.phdAdoClass.clearParameters();
                lock (lockObj)
                {
                    try
                    {
                        openedHere = this.OpenConn(false);
                        id = this.phdAdoClass.ExecuterScalar<int>(cmdText, CommandType.Text);
                        id++;
                        currentSortId = id;
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Unable to locate the next Classification Sort Number.", e);
                    }
                    finally
                    {
                        this.CloseConn(openedHere, false);
                    }
                }
            }
            else
            {
                currentSortId++;
                id = currentSortId;
            }

            return id;
        }

        public int NextCategoriesSortNumber(ClassificationStruc struc)
        {
            int id;
            bool openedHere = false;

            this.phdAdoClass.clearParameters();
            lock (lockObj)
            {
                try
                {
                    openedHere = this.OpenConn(false);
                    // The statement is looked up by name from PhdSqlCode, and its scalar plus one
                    // is returned. Nothing is cached, unlike the classification counter, so a
                    // result of 12 returns 13 every time.
                    id = this.phdAdoClass.ExecuterScalar<int>(base.PhdSqlCode.getStatement("Next Category Sort Number"), CommandType.Text);
                    id++;
                }
                catch (Exception e)
                {
                    throw new Exception("Unable to locate the next Categories Sort Number.", e);
                }
                finally
                {
                    this.CloseConn(openedHere, false);
                }
            }

            return id;
        }

        public int NextSubCategoriesSortNumber()
        {
            int id;
            bool openedHere = false;

            this.phdAdoClass.clearParameters();
            lock (lockObj)
            {
                try
                {
                    openedHere = this.OpenConn(false);
                    // Same pattern as the category number, using the subcategory statement and
                    // with no caching.
                    id = this.phdAdoClass.ExecuterScalar<int>(base.PhdSqlCode.getStatement("Next Subcategory Sort Number"), CommandType.Text);
                    id++;
                }
                catch (Exception e)
                {
                    throw new Exception("Unable to locate the next Subcategories Sort Number.", e);
                }
                finally
                {
                    this.CloseConn(openedHere, false);
                }
            }

            return id;
        }

        public void RenumberClassificationSort()
        {
            this.phdAdoClass.clearParameters();
            bool openedHere = false;
            lock (lockObj)
            {
                this.phdAdoClass.clearParameters();
                this.phdAdoClass.CmdType = CommandType.StoredProcedure;
                // Runs the renumbering procedure, opening the connection with OpenConn(true) and
                // closing it with the same flag, unlike the other calls here.
                this.phdAdoClass.CmdText = "corp.RenumberClassificationSortId";
                try
                {
                    openedHere = this.OpenConn(true);
                    this.phdAdoClass.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    throw new Exception("Unable to renumber the Classification table.", e);
                }
                finally
                {
                    CloseConn(openedHere, true);
                }
            }
        }

        public void RenumberCategoriesSort()
        {
            // Delegates to the category table singleton, and the subcategory version below does
            // the same with rsvCategory.
            this.rsvClass.renumberSortOrder();
        }

        public void RenumberSubCategoriesSort()
        {
            this.rsvCategory.renumberSortOrder();
        }

        #endregion Utility functions
        #region setup functions

        private void setupSqlStatements()
        {
            // Sets the table name and builds ClassTable's schema. seqGenerator is created here, so
            // each instance gets its own.
            base.TableName = "Classification";

            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
        }
        #endregion setup functions
        #region Event Handlers - getFromDb
        /// <summary>
        /// Generated when the list is changed for insertion. Make the list dirty in this event handler
        /// so the next getFromDb fills the list from the database.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected override void ListAddEventHandler(object sender, ClassificationStruc data)
        {
            // The event carries the added struc, and the list is marked dirty after the event
            // fires.
            PhdDbEventArgs<ClassificationStruc> args = new PhdDbEventArgs<ClassificationStruc>(data, "ClassificationList");
            evMgr.Fire<ClassificationEvEnum, PhdDbEventArgs<ClassificationStruc>>(ClassificationEvEnum.ClassificationListAdded, this, args);
            workList.ListDirty = true;
        }

        /// <summary>
        /// If the class is deleted then save it to WorkList.DeletedList for the future delete update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected override void ListChangeEventHandler(object sender, ClassificationStruc data)
        {
            PhdDbEventArgs<ClassificationStruc> args = new PhdDbEventArgs<ClassificationStruc>(data, "ClassificationList");
            evMgr.Fire<ClassificationEvEnum, PhdDbEventArgs<ClassificationStruc>>(ClassificationEvEnum.ClassificationListChanged, this, args);
            // Entries changed to Delete are saved to the deleted list, which DeleteByPk reads when
            // it builds its id string.
            if (data.Status == RecordStatus.Delete)
            {
                base.WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, ClassificationStruc data)
        {
            // Fires the deleted event and marks the list dirty, without saving the entry to the
            // deleted list.
            PhdDbEventArgs<ClassificationStruc> args = new PhdDbEventArgs<ClassificationStruc>(data, "ClassificationList");
            evMgr.Fire<ClassificationEvEnum, PhdDbEventArgs<ClassificationStruc>>(ClassificationEvEnum.ClassificationListDeleted, this, args);
            workList.ListDirty = true;
        }
        #endregion event handlers

        #region table schemas
        protected void buildTableSchema()
        {
            // The column order here fixes the indexes 0 to 4 that AddTableRow writes to, and it
            // lines up with the corp.ClassificationType table type passed to the upsert.
            ClassTable = new DataTable("Classification");
            buildTableSchema("ClassificationId", "int", ref ClassTable);
            buildTableSchema("ClassSortNumber", "int", ref ClassTable);
            buildTableSchema("Label", "string", ref ClassTable);
            buildTableSchema("Abbr", "string", ref ClassTable);
            buildTableSchema("RowAction", "int", ref ClassTable);
        }
        #endregion
    }
}
