/*
 * Holds one title choice offered for graphs: a group label and id, a token label and id, an ID
 * code id and a category, each raising a change notification under its own name when set. The
 * explicit conversion in GraphTitleLinesCl reads CategoryId to decide whether IdCodeId or TokenId
 * becomes the new line's TitleId.
 */
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Resources.Properties;


using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
    public class TitleLineCl : NotifiableDataViewModel
    {
        private string _groupLabel;
        private TitleGrpEnum _groupId;
        private string _tokenLabel;
        private int _idCodeId;
        private int _tokenId;
        private TitlesCategoryEnum _categoryId;

        /// <summary>
        /// _categoryId is not set here and keeps the enum's default zero value.
        /// </summary>
        public TitleLineCl()
        {
            _groupLabel = string.Empty;
            _groupId = TitleGrpEnum.GenInfo;
            _tokenLabel = string.Empty;
            _idCodeId = 0;
            _tokenId = 0;
        }

        public string GroupLabel
        {
            get { return _groupLabel; }
            set { _groupLabel = value;
                OnPropertyChanged("GroupLabel");
            }
        }

        public string TokenLabel
        {
            get { return _tokenLabel; }
            set { _tokenLabel = value;
                OnPropertyChanged("TokenLabel");
            }
        }
        public int TokenId
        {
            get { return _tokenId; }
            set { _tokenId = value;
                OnPropertyChanged("TokenId");
            }
        }
        public int IdCodeId
        {
            get { return _idCodeId; }
            set { _idCodeId = value;
                OnPropertyChanged("IdCodeId");
            }
        }

        public TitleGrpEnum GroupId
        {
            get { return _groupId; }
            set { _groupId = value;
                OnPropertyChanged("GroupId");
            }
        }

        public TitlesCategoryEnum CategoryId
        {
            get { return _categoryId; }
            set
            {
                // Unlike the other setters, this one notifies only when the value actually
                // changes.
                if (_categoryId != value)
                {
                    _categoryId = value;
                    OnPropertyChanged("CategoryId");
                }
            }
        }
    }
}
