using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    public class CorpProductCl : PhdBaseCl<CorpProductCl>
    {
    }
}
