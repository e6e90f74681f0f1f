/*
 * Serves the admin screen for key and value tokens. Index reads every stored token and renders
 * them in a fixed view. Save, Delete and DeleteAll answer posted requests with a JSON object that
 * carries a success flag and, on failure, a message. The controller keeps no state of its own:
 * every read and write goes through the shared DdsReaderFactory.Instance reader. Save checks that
 * key and value are present, checks the key against all stored tokens, then either updates the
 * item loaded by StoreId or creates a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Ralmevan.ReplacementTokens.Data.Models;
using Ralmevan.ReplacementTokens.Data.ViewModels;
using Ralmevan.ReplacementTokens.Repositories.Factories;

namespace Ralmevan.ReplacementTokens.Controllers
{
    /// <summary>
    /// Only users whom the policy registered by AddReplacementTokens admits reach any action, and
    /// each action answers at /ReplacementTokens/{action name}.
    /// </summary>
    [Authorize(Policy = Constants.AuthorizationPolicyName)]
    [Route("[controller]")]
    public class ReplacementTokensController : Controller
    {

        [Route("[action]")]
        public IActionResult Index(string q, int? page)
        {
            IList<ReplacementTokenDdsModel> tokens = DdsReaderFactory.Instance.GetAllItems<ReplacementTokenDdsModel>();

            return View("/Ralmevan.ReplacementTokens.Views/Views/ReplacementTokens/Index.cshtml", tokens);
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult Save(ReplacementTokenEditViewModel token)
        {
            if (string.IsNullOrEmpty(token.Key))
            {
                // Validation failures come back as JSON with success false rather than as an HTTP
                // error status, so the caller must read the flag.
                return Json(new { success = false, message = "Key can't be empty" });
            }
            if (string.IsNullOrEmpty(token.Value))
            {
                return Json(new { success = false, message = "Value can't be empty" });
            }
            try
            {
                var storedTokens = DdsReaderFactory.Instance.GetAllItems<ReplacementTokenDdsModel>();
                if (storedTokens != null)
                {
                    // Keys are compared ignoring case, so "Name" and "NAME" clash, and only the
                    // first match is checked.
                    ReplacementTokenDdsModel existingToken = storedTokens.FirstOrDefault(x => x.Key.Equals(token.Key, StringComparison.InvariantCultureIgnoreCase));
                    // A match counts as a duplicate only when it belongs to another store item.
                    // For example, saving item 7 with its own key "Name" matches item 7 and
                    // passes, but a new token keyed "name" while item 7 holds "Name" is rejected.
                    if (existingToken != null && existingToken.Id.StoreId != token.StoreId)
                    {
                        return Json(new { success = false, message = "The Key is duplicated." });
                    }
                }

                ReplacementTokenDdsModel tokenToSave;
                // A positive StoreId means an edit of the stored item; any other value creates a
                // new token.
                if (token.StoreId > 0)
                {
                    tokenToSave = DdsReaderFactory.Instance.GetItem<ReplacementTokenDdsModel>(token.StoreId);
                    // Only a found item receives the posted key and value.
                    if (tokenToSave != null)
                    {
                        tokenToSave.Key = token.Key;
                        tokenToSave.Value = token.Value;
                    }
                }
                else
                {
                    tokenToSave = new ReplacementTokenDdsModel { Key = token.Key, Value = token.Value };
                }
                DdsReaderFactory.Instance.SaveItem<ReplacementTokenDdsModel>(tokenToSave);
            }
            catch (Exception ex)
            {
                // Any store exception is returned to the client as its message inside the JSON
                // result.
                return Json(new { success = false, message = ex.Message });
            }
            return Json(new { success = true });
        }

        [HttpPost]
        [Route("[action]")]
        public ActionResult Delete(int id)
        {
            try
            {
                ReplacementTokenDdsModel existingToken = DdsReaderFactory.Instance.GetItem<ReplacementTokenDdsModel>(id);
                // The reader's boolean result becomes the success flag, so a delete the store does
                // not carry out reports false.
                var result = DdsReaderFactory.Instance.DeleteItem<ReplacementTokenDdsModel>(existingToken);
                return Json(new { success = result });
            }
            catch (Exception ex)
            {
                return Json(new { success = false, message = ex.Message });
            }
        }

        [HttpPost]
        [Route("[action]")]
        public ActionResult DeleteAll()
        {
            try
            {
                IList<ReplacementTokenDdsModel> tokens = DdsReaderFactory.Instance.GetAllItems<ReplacementTokenDdsModel>();

                // Items are deleted one at a time, so an exception partway leaves the earlier
                // deletions in place while the response reports failure.
                foreach (ReplacementTokenDdsModel token in tokens)
                {
                    DdsReaderFactory.Instance.DeleteItem(token);
                }
                return Json(new { success = true });
            }
            catch (Exception ex)
            {
                return Json(new { success = false, message = ex.Message });
            }
        }
    }
}
