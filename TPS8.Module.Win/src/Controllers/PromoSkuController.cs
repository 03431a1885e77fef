/*
 * Tracks the Promo that owns a nested PromoSku list and offers a "Sku" popup action for it. While
 * the controller is active, it follows the list's master object through the property collection
 * source. When the popup opens, it builds a SkuSelector in the list's own object space, attaches
 * the current Promo, and shows the selector as a detail view without saving on accept.
 */
using System;
using DevExpress.Data;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Win.Editors;
using TPS8.Module.BusinessObjects;

namespace TPS8.Module.Win.Controllers
{
    public class PromoSkuController : DevExpress.ExpressApp.ViewController<ListView>
    {
        private Promo _Promo;
        private PopupWindowShowAction popupSkuSelector;
        private System.ComponentModel.IContainer components = null;
        public PromoSkuController()
        {
            InitializeComponent();
            RegisterActions(components);
            
            TargetViewNesting = Nesting.Nested;
            TargetObjectType = typeof(PromoSku);
        }
        protected override void OnActivated()
        {
            base.OnActivated();
			if(View.CollectionSource is PropertyCollectionSource){
				 PropertyCollectionSource collectionSource=(PropertyCollectionSource)View.CollectionSource; 
				 collectionSource.MasterObjectChanged+=new EventHandler(OnMasterObjectChanged);
				  // The master may already be set at activation, so it is read now rather than
				  // waiting for the event.
				  if(collectionSource.MasterObject!=null) UpdateMasterObject(collectionSource.MasterObject);
			}
			
        }
		void UpdateMasterObject(object masterObject)
		{
			  // The master object must be a Promo; any other type makes this cast throw.
			  _Promo=(Promo)masterObject;
		}
		void OnMasterObjectChanged(object sender, EventArgs e)
		{
			  UpdateMasterObject(((PropertyCollectionSource)sender).MasterObject);
		}
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // A new delegate instance still unsubscribes correctly, because delegates compare
            // equal by target and method.
            if (View.CollectionSource is PropertyCollectionSource)
                ((PropertyCollectionSource)View.CollectionSource).MasterObjectChanged -= new EventHandler(OnMasterObjectChanged);
        }

		
        private void popupSkuSelector_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
        {
            var os = View.ObjectSpace;
            var selector = os.CreateObject<SkuSelector>();
            // _Promo is null if no master object has been seen yet.
            selector.Promo = _Promo;
            e.View = Application.CreateDetailView(os, selector,false);
            // The selector shares the list's object space, so turning off SaveOnAccept keeps
            // accepting the popup from committing that space.
            e.DialogController.SaveOnAccept = false;
        }
		
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.popupSkuSelector = new DevExpress.ExpressApp.Actions.PopupWindowShowAction(this.components);
            this.popupSkuSelector.AcceptButtonCaption = null;
            this.popupSkuSelector.CancelButtonCaption = null;
            this.popupSkuSelector.Caption = "Sku";
            this.popupSkuSelector.ConfirmationMessage = null;
            this.popupSkuSelector.Id = "popupSkuSelector";
            this.popupSkuSelector.ImageName = "BO_Product";
            this.popupSkuSelector.IsExecuting = false;
            this.popupSkuSelector.TargetObjectType = typeof(PromoSku);
            this.popupSkuSelector.TargetViewNesting = DevExpress.ExpressApp.Nesting.Nested;
            this.popupSkuSelector.TargetViewType = DevExpress.ExpressApp.ViewType.ListView;
            this.popupSkuSelector.ToolTip = null;
            this.popupSkuSelector.TypeOfView = typeof(DevExpress.ExpressApp.ListView);
            this.popupSkuSelector.CustomizePopupWindowParams += new DevExpress.ExpressApp.Actions.CustomizePopupWindowParamsEventHandler(this.popupSkuSelector_CustomizePopupWindowParams);
            this.TypeOfView = typeof(DevExpress.ExpressApp.View);
        }
    }
}
