/*
 * Serves as a scroller cell for one event category, holding the title text, its localized
 * component, a show-all button, the category data and name, a show-all callback, and the
 * EventItemRowCellView rows for that category.
 */
using EnhancedUI.EnhancedScroller;
using RENLELOR.Features.MainMenu.Scroller;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Elrenex.Core.Localization.Runtime;
using Elrenex.Service.Feed;
using Elrenex.Shared.Datas;
using Elrenex.Shared.Datas.Event;
using Elrenex.Shared.DataStorage;
using TORREBEX.UI.Features.MainMenu.Datas;

namespace RENLELOR.Features.MainMenu.Panels
{
    public class EventCategoriesCellView : EnhancedScrollerCellView
    {
        [SerializeField] private TextMeshProUGUI _textTitle;
        [SerializeField] private LocalizedTextMeshPro _localizedTitle;
        [SerializeField] private Button _btnShowAll;

        private EventCategoryGridData _categoryData;
        
        public ShowAllDelegate OnShowAllClicked;
        public EventItemRowCellView[] rowCellViews;
        private string _categoryName;
    }
}
