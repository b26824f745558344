/*
 * Numbers twenty fields 0 to 19; sg through zi take 2 to 8, and gasUlt through oilInPlace close
 * the list at 16 to 19.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseVolumetricsColId
    {
        caseVolumetricsId,
        caseCaseId,
        sg,
        so,
        sw,
        bg,
        bo,
        rsi,
        zi,
        porosity,
        drainArea,
        thickness,
        reservoirPressure,
        reservoirTemp,
        gasRecovery,
        oilRecovery,
        gasUlt,
        oilUlt,
        gasInPlace,
        oilInPlace
    }
}
