using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    public class CorpCaseTypeCl : PhdBaseCl<CorpCaseTypeCl>
    {
    }
}
