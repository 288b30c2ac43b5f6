/*
 * A WinForms control that shows an icon, a title and a description for one action type, laid out
 * in a white two-row table. The constructor builds the child controls first, because SetIcon then
 * writes to the picture box.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Actions;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.ActionManager.UI
{
   public class ActionTypeInfoHeader : UserControl
   {
      private ActionType actionType;
      private TableLayoutPanel tableLayoutPanel1;
      private Label title;
      private Label description;
      private PictureBox icon;
      private IContainer components = null;

      public ActionTypeInfoHeader(ActionType actionType)
      {
         InitializeComponent();
         this.actionType = actionType;
         SetIcon();
      }

      private void SetIcon()
      {
         // Only Osc and Radar get an image; None, DoorController and any other value leave the
         // picture box as InitializeComponent set it up.
         switch (actionType)
         {
            case ActionType.None:
               break;
            case ActionType.Osc:
               icon.Image = Resources.OSC_32x32;
               break;
            case ActionType.Radar:
               icon.Image = Resources.Radar_32x32;
               break;
            case ActionType.DoorController:
               break;
            default:
               break;
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }

         base.Dispose(disposing);
      }

      /// <summary>
      /// The title sits to the right of the icon in row 0, and the description spans both columns
      /// of row 1.
      /// </summary>
      private void InitializeComponent()
      {
         ComponentResourceManager resources = new ComponentResourceManager(typeof(ActionTypeInfoHeader));
         tableLayoutPanel1 = new TableLayoutPanel();
         title = new Label();
         description = new Label();
         icon = new PictureBox();
         tableLayoutPanel1.SuspendLayout();
         ((ISupportInitialize)icon).BeginInit();
         SuspendLayout();

         tableLayoutPanel1.BackColor = Color.White;
         resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
         tableLayoutPanel1.Controls.Add(title, 1, 0);
         tableLayoutPanel1.Controls.Add(description, 0, 1);
         tableLayoutPanel1.Controls.Add(icon, 0, 0);
         tableLayoutPanel1.Name = "tableLayoutPanel1";

         resources.ApplyResources(title, "title");
         title.Name = "title";

         resources.ApplyResources(description, "description");
         tableLayoutPanel1.SetColumnSpan(description, 2);
         description.Name = "description";

         resources.ApplyResources(icon, "icon");
         icon.Name = "icon";
         icon.TabStop = false;

         resources.ApplyResources(this, "$this");
         AutoScaleMode = AutoScaleMode.Font;
         Controls.Add(tableLayoutPanel1);
         Name = "ActionTypeInfoHeader";
         tableLayoutPanel1.ResumeLayout(false);
         tableLayoutPanel1.PerformLayout();
         ((ISupportInitialize)icon).EndInit();
         ResumeLayout(false);
      }
   }
}
