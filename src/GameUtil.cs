using UnityEngine;
using LitJson;
using P31RestKit;
