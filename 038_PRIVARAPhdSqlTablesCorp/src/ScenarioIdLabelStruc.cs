/*
 * Carries one scenario's id and trimmed label, as built by getIdAndLabel for each row.
 */
namespace PRIVARA.PhdSql.Tables.Corp
    {
    public class ScenarioIdLabelStruc
        {
        public int ScenarioId
            {
            get;
            set;
            }
        public string Label
            {
            get;
            set;
            }
        }
    }
