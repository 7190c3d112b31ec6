/*
 * Lets the user change the project file password stored on the model's first IRegistratorManager.
 * The dialog is prefilled with the current password. The new value is stored only when the dialog
 * returns true.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Objects;
using bravobex.Controls;

namespace bravobex.Instruments
{
  public class bravobexSetPasswordInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      IsUnvisibleIfFileLocked = true;

      addComponentName("mnuSetPassword");
    }

    protected override IObject castToParent(IObject obj)
    {
      return obj;
    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      base.select();

      // If the model has no registrator manager, nothing is shown.
      IRegistratorManager manager = _model.getFirstObject<IRegistratorManager>() as IRegistratorManager;

      if (manager == null) return;

      BRAVOBEXSetPasswordDialog dialog = new BRAVOBEXSetPasswordDialog();

      dialog.Password = manager.ProjectFilePassword;

      if (dialog.ShowDialog() == true)
      {
        string newPassword = dialog.Password;

        // The dialog's value is assigned as entered, with no confirmation or comparison against
        // the old password.
        manager.ProjectFilePassword = newPassword;
      }
    }
  }
}
