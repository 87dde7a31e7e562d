#!/bin/sh
# Stand-in for the design application's read-only viewer (named by DESIGN_VIEWER_PATH): records the file it is asked to show, the last argument, and ends with success.
for arg; do file=$arg; done
echo "opened $file" >&2
