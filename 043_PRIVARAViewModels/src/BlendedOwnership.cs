/*
 * Wraps a BlendedOwn value and exposes its date, WI, RI and LNRI as read-only properties, so
 * callers can bind to them without touching the underlying record. The constructor stores the
 * value once, and nothing in this class changes it afterwards.
 */
using System;
using PRIVARA.EventManager;
using PRIVARA.Common;
using Caliburn.Micro;
using System.Windows;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public class BlendedOwnership
    {
        #region Private Variables

        private BlendedOwn _blendedOwnStruc;

        #endregion

        #region public Variables

        public DateTime date { get { return _blendedOwnStruc.date; } }

        public double WI { get { return _blendedOwnStruc.WI; } }

        public double RI { get { return _blendedOwnStruc.RI; } }

        public double LNRI { get { return _blendedOwnStruc.LNRI; } }

        #endregion Public Variables

        #region Constructor

        public BlendedOwnership(BlendedOwn struc)
        {
            _blendedOwnStruc = struc;
        }

        #endregion
    }
}
