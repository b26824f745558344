// PRIVARA.Converters.ProjectControlLabelConverter.cs
#region Imports

using System;
using System.Linq;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.Common;

#endregion

namespace PRIVARA.Converters
{

    /// <summary>
    /// Converter that builds a control label from the parameter, the project label and the database name
    /// </summary>
    public class ProjectControlLabelConverter : MarkupExtension, IMultiValueConverter
    {
        #region Fields

        // Holds the instance of our converter
        private static ProjectControlLabelConverter _converter = null;

        #endregion

        #region Methods

        // Public Methods (3) 

        /// <summary>
        /// Provide the instance of the converter
        /// </summary>
        /// <param name="serviceProvider">The Service Provider required by the base class</param>
        /// <returns>The instance of the converter</returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            // If it does not already exist
            if (_converter == null)
            {
                // Create a new instance
                _converter = new ProjectControlLabelConverter();
            }

            // Return the instance we want the provider to build
            return _converter;
        }



        /// <summary>
        /// Convert the Value
        /// </summary>
        /// <param name="values">The texts and project ids to append to the label</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">The start of the label</param>
        /// <param name="culture">Not used</param>
        /// <returns>Label</returns>
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // In the designer a fixed caption is shown, so no project lookup or database access
            // runs.
            if ((Boolean)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return "(Production History and Decline)";
            }

            //
            // Get the parameter
            //
            String pName = parameter.ToString();

            //Incase values does not have anything
            if (values.Length < 1)
            {
                //
                // Add it to the name
                //
                pName = pName.ToString().Trim() + " (Production History and Decline)";
            }
            else
            {
                //
                // Loop through the array
                //
                foreach (Object o in values)
                {
                    //
                    // Check if its a string
                    //
                    if (o is String)
                    {
                        //
                        // Add it to the name
                        //
                        pName = pName.ToString().Trim() + " " + ((String)o).Trim();
                    }
                    // Else, its maybe a number field
                    else if (o != null && o is int)
                    {
                        // Any failure in the lookup is swallowed, and the label then keeps only
                        // the parts added so far.
                        try
                        {
                            // An int value is taken as a project id and looked up. When it
                            // matches, the project label and then the current database name are
                            // appended.
                            phdBaseListCl<ProjectPropertiesStruc> mylist = ProjectPropertiesClass.ProjectPropertiesClassInstance.getById(
                                new ProjectPropertiesStruc() {ProjProjectId = (int) o});
                            if (mylist.Count > 0)
                            {
                                pName = pName.Trim() + " ( " + mylist.First().Label.Trim() + " )";
                                // Example: parameter "Case", project label "North" and database
                                // "Prod" give "Case ( North ) [Prod]".
                                pName = pName.Trim() + " [" + CurrentUserClass.Instance.DatabaseName.Trim() + "]";

                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            //
            // Return this as the name
            //
            return pName;

        }



        /// <summary>
        /// Not Converted
        /// </summary>
        /// <param name="value">Not used</param>
        /// <param name="targetTypes">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Not used</returns>
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        #endregion
        
    }
}
